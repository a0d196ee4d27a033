/*
 * Runs a step that needs no input. When the view opens it looks up the items tagged TransferItem
 * and TargetItem in the current step and copies the transfer bowl's contents into the target bowl.
 * It then shows the target's special ingredients, destroys the transfer item and finishes the step
 * immediately.
 */
using System.Security;

using UnityEngine;


public class BowlCopyRecipeStep : RecipeStep {
    public BowlCopyRecipeStep(SecurityElement child) : base(child) {

    }
}


#region BowlCopyStepView
public class BowlCopyStepView : BowlCopyStepView<BowlCopyRecipeStep> {

}

public class BowlCopyStepView<T> : RecipeStepView<T> where T : BowlCopyRecipeStep {
    protected const string DEFAULT_TARGET_TAG = "TargetItem";
    protected const string TRANSFER_TARGET_TAG = "TransferItem";

    #region INHERITED HOOK METHODS
    protected override void OnViewOpened () {
        base.OnViewOpened ();

        RecipeItem sourceItem = RecipeManager.Instance.GetRecipeItem (
            RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(TRANSFER_TARGET_TAG)
        );
        RecipeItem itemToCopy = RecipeManager.Instance.GetRecipeItem (
            RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(DEFAULT_TARGET_TAG)
        );

        // The source item is destroyed whenever both lookups succeed, even if either item is not a
        // Bowl and nothing was copied.
        if (sourceItem != null && itemToCopy != null) {
            Bowl itemToCopyBowl = itemToCopy as Bowl;
            Bowl sourceBowl = sourceItem as Bowl;

            if (itemToCopyBowl != null && sourceBowl != null) {
                itemToCopyBowl.CopyContentFrom (sourceBowl);
                itemToCopyBowl.ShowSpecialIngredients ();
            }
            
            RecipeManager.Instance.DestroyItem (sourceItem);
        }

        // The step finishes even when either lookup fails.
        OnStepFinish ();
    }
    #endregion
}
#endregion
