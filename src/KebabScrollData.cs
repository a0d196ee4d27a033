/*
 * Narrows the scroll list to the ingredients added in the cutting recipe step plus the static
 * items, then moves those ingredients to the front in the step's key order. Nothing changes when
 * the step is missing or has no added ingredients.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class KebabScrollData : LockedScrollData
{
	[SerializeField] List<ScrollDataItem> m_StaticDataItems = new List<ScrollDataItem>();

	private const string CUTTABLE_STEP_ID = "Cutting";
	private const float DEPTH_OFFSET = 0.1f;

	public override void FeedComponentList()
	{
		base.FeedComponentList();

		var cutStep = (IngredientCuttingRecipeStep)RecipeManager.Instance.Recipe.GetRecipeStep(CUTTABLE_STEP_ID);
		if (cutStep != null)
		{
			var ingredients = cutStep.AddedIngredients;

            if (ingredients.Count <= 0)
                return;

            //make sure component list only contains previously added ingredients
            for (var i = m_ComponentList.Count - 1; i >= 0; i--)
			{
                if (!m_StaticDataItems.Contains(m_ComponentList[i]) && !ingredients.ContainsKey(m_ComponentList[i].m_ItemId))
                {
                    Destroy(m_ComponentList[i].gameObject);
                    m_ComponentList.RemoveAt(i);
                }
			}

			var ingredientsIds = ingredients.Keys.ToList();

            //resort indexes for previously added ingredients
            for (var i = 0; i < ingredientsIds.Count; i++)
			{
                var ingredientsListItem = GetScrollDataItemItemByItemId(ingredientsIds[i]);
                if (ingredientsListItem != null)
				{
                    m_ComponentList.Remove(ingredientsListItem);
					m_ComponentList.Insert(i, ingredientsListItem);
                }
			}
		}

	}
}
