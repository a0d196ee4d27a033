using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is used to store all the datas about scene association
/// in the choose ingredient recipe step view. 
/// </summary>
public class ChooseIngredientSceneSetup : SceneSetup
{
    //all slots where the ingredients in view are placed
    public List<Transform> m_IngredientAnchors;
    
    /// <summary>
    /// Slot for the step bowl; without it the bowl is not registered.
    /// </summary>
    public Transform m_BowlAnchor;
}
