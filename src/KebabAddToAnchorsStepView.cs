/*
 * Extends the add-to-anchors view with a second set of scene anchors, those whose type equals the
 * step's second anchor type. Whenever an item is placed, the same item id is also loaded from the
 * second prefab path and put on the second set. Whatever was there is replaced, and item counts
 * and recipe manager registration are kept in step. AddToAllAnchors fills every second anchor; a
 * tap fills one when items are not shared by all anchors. Reset and destroy clear the second set
 * alongside the base behavior.
 */
using System.Collections.Generic;
using UnityEngine;
public class KebabAddToAnchorsStepView : KebabAddToAnchorsStepView<KebabAddToAnchorsRecipeStep> { }
public class KebabAddToAnchorsStepView<T> : AddToAnchorsStepView<T> where T : KebabAddToAnchorsRecipeStep
{
    protected List<RecipeItemAnchor> m_SecondSetOfAnchors = new List<RecipeItemAnchor>();
    /// <summary>
    /// Round-robin index into the second set, used only when no anchor there is free; it wraps to 0
    /// past the end.
    /// </summary>
    protected int m_CurrentAnchorIdFromSecondSet;
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (this.m_SecondSetOfAnchors != null)
        {
            this.m_SecondSetOfAnchors.Clear();
            this.m_SecondSetOfAnchors = null;
        }
    }

    protected override void Reset()
    {
        base.Reset();
        if (this.m_RecipeStep.RemoveAnchorItemOnReset)
        {
            for (int i = 0; i < this.m_SecondSetOfAnchors.Count; i++)
            {
                if (this.m_SecondSetOfAnchors[i] != null)
                {
                    this.m_SecondSetOfAnchors[i].RemoveItem();
                }
            }
        }
    }

    protected override void FindAnchors()
    {
        base.FindAnchors();
        RecipeItemAnchor[] sceneAnchors = (RecipeItemAnchor[])Object.FindObjectsOfType(typeof(RecipeItemAnchor));
        for (int i = 0; i < sceneAnchors.Length; i++)
        {
            RecipeItemAnchor recipeItemAnchor = sceneAnchors[i];
            // A match requires the anchor type string to equal the step's second anchor type
            // exactly.
            if (recipeItemAnchor.AnchorType == this.m_RecipeStep.SecondAnchorType)
            {
                this.m_SecondSetOfAnchors.Add(recipeItemAnchor);
            }
        }
    }

    protected override void AddToAllAnchors(ItemContainer itemContainer)
    {
        base.AddToAllAnchors(itemContainer);
        List<RecipeItemAnchor>.Enumerator enumerator = this.m_SecondSetOfAnchors.GetEnumerator();
        while (enumerator.MoveNext())
        {
            RecipeItemAnchor current = enumerator.Current;
            this.LoadAndPlaceItemOnSecondAnchor(itemContainer, current);
        }
    }

    private void LoadAndPlaceItemOnSecondAnchor(ItemContainer itemContainer, RecipeItemAnchor anchor)
    {
        if (anchor != null)
        {
            if (this.m_RecipeStep.AddToRecipeManager)
            {
                // Order matters: the old item is unregistered and its count lowered by 1 before
                // the anchor is emptied, then the new object is placed, counted and registered. If
                // loading returns null, the anchor is left empty.
                this.UnregisterToRecipeManager(anchor.ItemId, anchor.Item);
            }
            this.RemoveItem(anchor.ItemId, 1f);
            anchor.RemoveItem();
            object secondItem = this.LoadSecondItem(itemContainer.m_ItemId);
            if (secondItem != null)
            {
                anchor.SetItem(itemContainer.m_ItemId, secondItem);
                this.OnItemSetToAnchor(itemContainer.m_ItemId);
                this.AddItem(anchor.ItemId, 1f);
                if (this.m_RecipeStep.AddToRecipeManager)
                {
                    this.RegisterToRecipeManager(itemContainer.m_ItemId, secondItem);
                }
            }
        }
    }

    private object LoadSecondItem(string itemName)
    {
        if (!string.IsNullOrEmpty(itemName))
        {
            // Same item id as the first set but loaded from the second prefab path, so each anchor
            // set shows its own version of the item.
            return RecipeAssetsLoader.LoadAssetItem(this.m_RecipeStep.ItemType, itemName, this.m_RecipeStep.SecondItemPrefabPath);
        }
        return null;
    }

    private RecipeItemAnchor FindAvailableAnchorFromSecondSet()
    {
        for (int i = 0; i < this.m_SecondSetOfAnchors.Count; i++)
        {
            if (this.m_SecondSetOfAnchors[i] != null && this.m_SecondSetOfAnchors[i].IsAvailable)
            {
                return this.m_SecondSetOfAnchors[i];
            }
        }
        // Reached only when no anchor is free. With 3 anchors the index hands out 0, 1, 2, then
        // wraps back to 0, and the chosen anchor's item is replaced.
        if (this.m_CurrentAnchorIdFromSecondSet >= this.m_SecondSetOfAnchors.Count)
        {
            this.m_CurrentAnchorIdFromSecondSet = 0;
        }
        return this.m_SecondSetOfAnchors[this.m_CurrentAnchorIdFromSecondSet++];
    }

    public override void OnItemTouchTap(ItemContainer itemContainer)
    {
        base.OnItemTouchTap(itemContainer);
        if (!this.m_RecipeStep.UseSameItemForAllAnchors)
        {
            // A tap also fills one second-set anchor only when items are not shared by all
            // anchors.
            this.LoadAndPlaceItemOnSecondAnchor(itemContainer, this.FindAvailableAnchorFromSecondSet());
        }
        base.ResumePrompt();
    }
}
