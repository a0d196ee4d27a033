using UnityEngine;

/// <summary>
/// Field Test class used to display the special assembling that the bread requires when assembling a sandwich.
/// Works exactly like a normal assembling but with a different assemblecontroller and a different view.
/// </summary>
public class BreadAssemblingStepView : BreadAssemblingStepView<BreadAssemblingRecipeStep>
{
}

/// <summary>
/// View used to display the assembling step required by some recipes.
/// </summary>
public class BreadAssemblingStepView<T> : AssemblingStepView<T> where T : BreadAssemblingRecipeStep
{
    #region Corretor already implemented methods

    /// <summary>
    /// Called when diplay has completed
    /// </summary>
    protected override void OnDisplayCompleted()
    {
        // For the sandwich, the base completion is deferred until the top bread slice has been
        // placed. For any other recipe, the base OnDisplayCompleted is never called.
        if (RecipeManager.Instance.LastRecipeName == "Sandwich")
        {
            Sandwich sandwichRecipe = m_Dessert as Sandwich;
            sandwichRecipe.PlaceTopBreadSlice(PostOnDisplayCompleted);
        }
    }

    /// <summary>
    /// Triggered when current assembling component is assembling.
    /// </summary>
    protected override void OnAssembleControllerAssembling()
    {
        base.OnAssembleControllerAssembling();
        // The bread inactivity animation stops as soon as assembling starts, so the prompt does
        // not keep playing while the player drags.
        if (RecipeManager.Instance.LastRecipeName == "Sandwich")
        {
            Sandwich sandwichRecipe = m_Dessert as Sandwich;
            sandwichRecipe.StopBreadAssemblingInactivityAnimation();
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Called when assembling animation complete, plays an animation on stack layers and plays an sfx.
    /// </summary>
    /// <param name="animatedObject">Animated object.</param>
    private void PostOnDisplayCompleted(GameObject animatedObject)
    {
        // Runs as the callback once the top slice has been placed, finishing the display that was
        // held back.
        base.OnDisplayCompleted();
    }

    #endregion
}
