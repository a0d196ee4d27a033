/*
 * Spawns the props shown on the eating screen for a recipe, and can later destroy them. The recipe
 * name selects a set of steps. For each step, the recipe manager supplies the chosen item names,
 * and each item is loaded as a Transform from a prefab folder. Each item is then reparented under
 * the named sub-anchor of that recipe's anchor, or under the anchor itself when no such child
 * exists. The anchors are hidden from the inspector, so they must be assigned before any load or
 * destroy call uses them.
 */
using UnityEngine;
using System.Collections.Generic;
public class LunchBoxEatingObjectLoader : MonoBehaviour
{
	
	// plate
	private const string PLATE_STEP = "PlateSelection";
    private const string PLATE_PATH = "AnchorItems/Plates/";

	// toothpick for the sandwich
	private const string TOOTHPICK_STEP = "CocktailPicksSelection";
	private const string TOOTHPICK_PATH = "AnchorItems/CocktailPicks/";

	// skewer for kebab
	private const string SKEWER_STEP = "SkewerSelection";
	private const string SKEWER_TOP = "SkewerSelectionTop";
	private const string SKEWER_BOTTOM = "SkewerSelectionBottom";
	private const string SKEWER_PATH = "AnchorItems/Skewers/";
	private const string SKEWER_FLIPPED_PATH = "AnchorItems/Skewers/Flipped/";

	// soup spoon/toppings
	private const string SOUP_STEP = "DynamicAdding";
	private const string SOUP_PATH = "SpecialIngredient/IngredientLayer/Soup/";

	[HideInInspector]
	public Transform m_SandwichAnchor;

	[HideInInspector]
	public Transform m_SoupAnchor;

	[HideInInspector]
	public Transform m_KebabAnchor;

	[HideInInspector]
	public Transform m_CupcakeAnchor;

	public void LoadAssetsFor (string recipe)
	{
		// Only the four exact names match; any other name, including one with different casing,
		// loads nothing. The matched name is passed upper-cased as the recipe name for the recipe
		// manager lookup, so "Kebabs" becomes "KEBABS".
		switch (recipe) 
		{
			case "Sandwich":
				LoadSandwichAssets (recipe.ToUpper());
				break;
			case "Cupcake":
				LoadCupcakeAssets (recipe.ToUpper());
				break;
			case "Soup":
				LoadSoupAssets (recipe.ToUpper());
				break;
			case "Kebabs":
				LoadKebabAssets (recipe.ToUpper());
				break;
			default:
				break;		
		}

	}

	/// <summary>
	/// Destroys the children.
	/// </summary>
	/// <param name="recipeAnchor">Recipe anchor.</param>
	/// <param name="subAnchorName">Sub anchor name.</param>
	private void DestroyChildren (Transform recipeAnchor, string subAnchorName = null)
	{
		// If the sub-anchor name is empty, or no child has that name, all children of the recipe
		// anchor itself are destroyed instead.
		Transform recipeAnchors = string.IsNullOrEmpty (subAnchorName) ? null : recipeAnchor.Find (subAnchorName);
		if (recipeAnchors == null)
		{
			recipeAnchors = recipeAnchor;
		}

		// The loop runs from the last child index down to 0, so each index is still valid when it
		// is read.
		for (int i = recipeAnchors.childCount - 1; i >= 0; i--)
		{
			Destroy (recipeAnchors.GetChild (i).gameObject);
		}
	}

	public void DestroyEatingAssets (string recipeName)
	{
		// Uses the original casing, unlike loading, and targets the same sub-anchors that loading
		// fills. Soup props are loaded with no sub-anchor, so every child of the soup anchor is
		// destroyed.
		switch(recipeName)
		{
			case "Sandwich":
				DestroyChildren(m_SandwichAnchor, PLATE_STEP);
				DestroyChildren(m_SandwichAnchor, TOOTHPICK_STEP);
				break;
			// Cupcake props are limited to the plate sub-anchor.
			case "Cupcake":
				DestroyChildren(m_CupcakeAnchor, PLATE_STEP);
				break;
			case "Soup":
				DestroyChildren(m_SoupAnchor);
				break;
			case "Kebabs":
				DestroyChildren(m_KebabAnchor, PLATE_STEP);
				DestroyChildren(m_KebabAnchor, SKEWER_TOP);
				DestroyChildren(m_KebabAnchor, SKEWER_BOTTOM);
				break;
			default:
				break;
		} 
		
	}

	private void AnchorToParent (Transform parent, Transform child)
	{
		// Local position, scale and rotation are reset, so each prop takes the anchor's placement
		// rather than the prefab's.
		child.parent = parent.transform;
		child.localPosition = Vector3.zero;
		child.localScale = Vector3.one;
		child.localRotation = Quaternion.identity;
	}

	private void LoadKebabAssets(string recipe)
	{
				LoadObject (recipe, PLATE_STEP, PLATE_PATH, m_KebabAnchor, PLATE_STEP);
		    	// Both skewer passes read the same SkewerSelection step. Each chosen skewer is
		    	// therefore loaded twice: once from the normal folder under the top sub-anchor,
		    	// and once from the flipped folder under the bottom one.
		    	LoadObject (recipe, SKEWER_STEP, SKEWER_PATH, m_KebabAnchor, SKEWER_TOP);
		    	LoadObject (recipe, SKEWER_STEP, SKEWER_FLIPPED_PATH, m_KebabAnchor, SKEWER_BOTTOM);
	}

	private void LoadSandwichAssets(string recipe)
	{
				LoadObject (recipe, PLATE_STEP, PLATE_PATH, m_SandwichAnchor, PLATE_STEP);
				LoadObject (recipe, TOOTHPICK_STEP, TOOTHPICK_PATH, m_SandwichAnchor, TOOTHPICK_STEP);
	}

	private void LoadSoupAssets(string recipe)
	{
				LoadObject (recipe, SOUP_STEP, SOUP_PATH, m_SoupAnchor);
	}

	private void LoadCupcakeAssets(string recipe)
	{
				LoadObject (recipe, PLATE_STEP, PLATE_PATH, m_CupcakeAnchor, PLATE_STEP);
	}

	private void LoadObject(string recipeName, string stepName, string prefabsPath, Transform recipeAnchors, string subAnchorName = null)
	{
		// A null result spawns nothing. Each name is loaded separately, so duplicate names give
		// duplicate props.
		string[] objectNames = RecipeManager.Instance.GetItemsFromStep(recipeName, stepName);
		List<Transform> objects = new List<Transform>();
		if (objectNames != null) 
		{
			foreach (string objectName in objectNames) 
			{
				objects.Add (RecipeAssetsLoader.LoadAssetItem<Transform> (objectName, prefabsPath));
			}
		}
		// The anchor point is resolved once, after all items are loaded. Every item of this step
		// then goes to the same parent.
		Transform anchorPoint = recipeAnchors;
		if (!string.IsNullOrEmpty (subAnchorName)) 
		{
			Transform subAnchor = recipeAnchors.Find (subAnchorName);
			if (subAnchor != null)
			{
				anchorPoint = subAnchor;
			}
		}


		foreach (Transform obj in objects) 
		{
			AnchorToParent (anchorPoint, obj);
		}
	}
}
