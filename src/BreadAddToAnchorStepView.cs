using System;
/// <summary>
/// Utility class, its used to remove some field test code from the master version of the task in Bakerty.
/// 
/// Its functionality is hopping out to the listener in case are some bread sprites to swap (transforming the sandwich
/// based on ingredient)
/// </summary>
public class BreadAddToAnchorStepView : BreadAddToAnchorStepView<BreadAddToAnchorRecipeStep>
{
}

public class BreadAddToAnchorStepView<T> : AddToAnchorsStepView<T> where T : BreadAddToAnchorRecipeStep
{
    public const string EVENT_ITEM_ADDED_TO_ANCHOR = "ADDED_TO_ANCHOR";
    private const string SANDWICH_RECIPE_ITEM_NAME = "Sandwich";
    private const string BREAD_ITEM_IDENTIFIER = "Bread";

    /// <summary>
    /// Loads the and place item.
    /// </summary>
    /// <param name="itemContainer">Item container.</param>
    /// <param name="anchor">Anchor.</param>
    protected override void LoadAndPlaceItem(ItemContainer itemContainer, RecipeItemAnchor anchor)
    {
        // Items refused by the first-time special order are denied before anything is placed.
        if (!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId))
        {
            SendEvent(ADD_ITEM_DENIED_EVENT_NAME, null);
            return;
        }

        base.LoadAndPlaceItem(itemContainer, anchor);

        // The sandwich recipe may be absent, as in other recipes. Bread sprites are then left
        // unchanged and no event is sent.
        Sandwich sandwichRecipe = RecipeManager.Instance.GetRecipeItem(SANDWICH_RECIPE_ITEM_NAME) as Sandwich;
        if (sandwichRecipe != null)
        {
            // Any item id containing "Bread" counts as bread and changes the sandwich sprites to
            // match.
            if (itemContainer.m_ItemId.Contains(BREAD_ITEM_IDENTIFIER))
            {
				sandwichRecipe.SetBreadSprites(itemContainer.m_ItemId);
                SendEvent(EVENT_ITEM_ADDED_TO_ANCHOR, itemContainer.m_ItemId);
            }
        }
    }
}
