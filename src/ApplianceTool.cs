using UnityEngine;

/// <summary>
/// Base class for Appliance tools 
/// </summary>
public class ApplianceTool : RecipeItem
{
    /// <summary>
    /// Subclasses override this to lock or unlock their input; the base does nothing.
    /// </summary>
    public virtual void EnableAppliance(bool enabled)
    {
       
    }

}
