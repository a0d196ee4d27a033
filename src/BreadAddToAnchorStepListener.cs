using UnityEngine;

/// <summary>
/// Field Test listener for the bread add to anchor step.
/// Selecting an ingredient has no effect in this step.
/// </summary>
public class BreadAddToAnchorStepListener : CommonRecipeStepListener
{
    /// <summary>
    /// Event called when an ingredient has been selected in the GalleryTray.
    /// </summary>
    /// <param name="ingredientName">Ingredient name.</param>
    protected override void OnIngredientSelected(string ingredientName)
    {
    }
}
