using UnityEngine;
using ChocolateChip;

////////////////////////////////////////////////////////////////////////////////////////
// Class: LunchBoxStickerStepListener
// Specialised class for the stickers page - handles adding and removing analytics
////////////////////////////////////////////////////////////////////////////////////////
public class LunchBoxStickerStepListener : CommonRecipeStepListener
{
    //////////////////////////////////////////////////////////////////////////
    // OnRecipeStepEvent - called when a recipe event has occured
    //////////////////////////////////////////////////////////////////////////
    public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter)
    {
        // Only passes the event to the base listener; sticker add and remove handling is in
        // LunchBoxStickerStepView.
        base.OnRecipeStepEvent(stepView, recipeStep, eventName, parameter);
    }
}
