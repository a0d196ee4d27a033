/*
 * Reacts to recipe step events from the threading view. For THREAD_CONTROLLER_EVENT it sorts the
 * parameter by type, passing thread events to a handler and tracking from thread states whether
 * the skewers are full.
 */
using UnityEngine;
public class ThreadingStepListener : CommonRecipeStepListener
{
    private const string THREADING_PLACED_SFX_PATH = "Audio/SFX/KebabsRecipe/SELNEREN_IG_SFX_KebabPlaced";
    private const string THREADING_REMOVED_SFX_PATH = "Audio/SFX/KebabsRecipe/SELNEREN_IG_SFX_KebabRemoved";
    private bool m_SkewersAreFull;
    public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter)
    {
        base.OnRecipeStepEvent<T>(stepView, recipeStep, eventName, parameter);
        // The is test matches the non-generic ThreadingStepView and its subclasses, not other
        // ThreadingStepView<T> types.
        if (stepView != null && stepView is ThreadingStepView)
        {
            // ThreadingStepView sends this name when its ThreadController notifies it, with the
            // notification args as parameter.
            if (eventName != null && eventName == "THREAD_CONTROLLER_EVENT")
            {
                if (parameter is ThreadController.eThreadEvents)
                {
                    this.HandleThreadControllerEvent(stepView as ThreadingStepView, (ThreadController.eThreadEvents)parameter);
                }
                else if (parameter is ThreadController.eThreadState)
                {
                    this.UpdateThreadState((ThreadController.eThreadState)parameter);
                }
            }
        }
    }

    private void HandleThreadControllerEvent(ThreadingStepView stepView, ThreadController.eThreadEvents threadEvent)
    {
    }

    private void UpdateThreadState(ThreadController.eThreadState threadState)
    {
        // Other states leave the flag unchanged.
        switch (threadState)
        {
        case ThreadController.eThreadState.FULL:
            this.m_SkewersAreFull = true;
            break;
        case ThreadController.eThreadState.NOT_FULL:
            this.m_SkewersAreFull = false;
            break;
        }
    }
}
