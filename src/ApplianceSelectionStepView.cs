/*
 * Handles the appliance chosen in an appliance selection step, and the step finishes as soon as it
 * starts. If the step's flag is set, the appliance is registered with the recipe manager so it
 * outlives the step, and it may also be moved to a scene anchor and hidden. Otherwise the
 * appliance is destroyed.
 */
using UnityEngine;

/// <summary>
/// Appliance selection UI step view.
/// </summary>
public class ApplianceSelectionStepView : ApplianceSelectionStepView<ApplianceSelectionRecipeStep>
{

}

/// <summary>
/// Appliance selection UI step view.
/// </summary>
public class ApplianceSelectionStepView<T> : RecipeStepView<T> where T : ApplianceSelectionRecipeStep
{
    // Properties
    protected ApplianceSelectionSceneSetup CustomSceneSetup { get { return SceneSetup as ApplianceSelectionSceneSetup; } }

    /// <summary>
    /// Init appliance setup
    /// </summary>
    protected override void InitAppliance(ApplianceTool appliance)
    {
        if (appliance != null)
        {
            if (m_RecipeStep.AddAsPersistentObject)
            {
                RecipeManager.Instance.AddTool(appliance.ItemID, appliance);
                if (CustomSceneSetup.ApplianceAnchor != null)
                {
                    appliance.transform.position    = CustomSceneSetup.ApplianceAnchor.position;
                    appliance.transform.localScale    = CustomSceneSetup.ApplianceAnchor.localScale;
                }
                if (m_RecipeStep.HideApplianceAfterSelection)
                {
                    appliance.gameObject.SetActive(false);
                }
            }
            else
            {
                // Unity defers Destroy to the end of the frame, so base.InitAppliance below still
                // receives a live reference.
                Destroy(appliance.gameObject);
            }
        }
        base.InitAppliance(appliance);
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();
        // Finishing right after starting means the step waits for no input of its own.
        OnStepFinish();
    }
}
