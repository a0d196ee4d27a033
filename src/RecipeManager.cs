/*
 * Runs one recipe at a time as a Unity singleton and also holds a static ingredient catalog that
 * is read from XML when the manager is first created. LoadRecipe builds the recipe from its
 * resource path and totals the ingredients of every add-ingredients step. It then creates an empty
 * item dictionary per component type, runs start-up telemetry and configuration, and opens step 0.
 * Step navigation works by triggering FlowManager actions named after each step's scene, and it
 * ends with ExitRecipe, which triggers the main-menu flow action. Items that must outlive a step
 * are kept in m_PersistentItems, parented under the manager and destroyed when the recipe is
 * unloaded. Callers obtain the manager through Instance, load a recipe before navigating, and call
 * Dispose or EndRecipe to tear it down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security;
using Mono.Xml;
using System.Linq;
using TelraTia.Extensions;

public class RecipeManager : MonoBehaviour
{
	/// <summary>
	/// Assigned only in Awake; Init creates the GameObject that triggers that assignment.
	/// </summary>
	private static RecipeManager m_Instance = null;
	const string PATH = "XML/Recipes/";
	const string FOOD_COLORING_PREFIX = "FoodColoring";
	private const string SINGLE_ITEM_ATTRIBUTE = "isSingleItem";

	/// <summary>
	/// Static catalog keyed by ingredient name, shared by every manager and filled by
	/// LoadIngredients. UnloadIngredients clears it and sets it to null, and the next
	/// LoadIngredients recreates it.
	/// </summary>
	private static Dictionary< string, Ingredient> m_Ingredients = new Dictionary<string, Ingredient>();
	
	
	/// <summary>
	/// Key under which ExitRecipe passes an eEndEvents value to the end flow action.
	/// </summary>
	public const string RECIPE_END_EVENT_KEY = "END_EVENT";
	/// <summary>
	/// Key under which ExitRecipe passes the m_CompletedSpecialOrder flag to the end flow action.
	/// </summary>
	public const string SPECIAL_ORDER_STATUS = "SpecialOrderStatus";
	
	public static int m_AppliancePromoVOPlayCounter = 0;
	
	private const string DEFAULT_END_FLOW_ACTION = "GO_TO_MAIN_MENU";
	
	/// <summary>
	/// All three events are raised with the current RecipeStep as sender and null event args.
	/// </summary>
	public event EventHandler OnRecipeStepStarted = null;
	public event EventHandler OnRecipeStepClosing = null;
	public event EventHandler OnAddedItemsChanged = null;
	
	/// <summary>
	/// ExitRecipe sends STOPPED when the player abandoned the recipe and FINISHED otherwise.
	/// </summary>
	public enum eEndEvents 
	{ 
		STOPPED, 
		FINISHED,
	}
	
	public static bool IsInstanceNull
	{
		get
		{
			return m_Instance == null;
		}
	}
	
	/// <summary>
	/// When no instance exists, Init creates a GameObject whose component runs Awake and sets
	/// m_Instance, so the getter returns the new manager.
	/// </summary>
	public static RecipeManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				Init();
			}
			return m_Instance;
		}
	}
	
	/// <summary>
	/// Returns null until LoadRecipe's InitializeComponentDictionnary creates the type's
	/// dictionary, and again after UnloadPersistentObjects clears the whole map; the getters below
	/// behave the same way.
	/// </summary>
	public Dictionary<string, RecipeItem> BowlsInRecipe
	{
		get
		{
			return (m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.BOWL) ? m_PersistentItems[BakingEnums.eComponentTypes.BOWL] : null);
		}
	}
	
	public Dictionary<string, RecipeItem> DessertsInRecipe
	{
		get
		{
			return (m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.DESSERT) ? m_PersistentItems[BakingEnums.eComponentTypes.DESSERT] : null);
		}
	}
	
	public Dictionary<string, RecipeItem> ToolsInRecipe
	{
		get
		{
			return (m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.APPLIANCE_TOOL) ? m_PersistentItems[BakingEnums.eComponentTypes.APPLIANCE_TOOL] : null);
		}
	}
	
	public Dictionary<string, RecipeItem> CustomRecipeItemsInRecipe
	{
		get
		{
			return (m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.RECIPE_ITEM) ? m_PersistentItems[BakingEnums.eComponentTypes.RECIPE_ITEM] : null);
		}
	}
	
	public string DefaultDessertType
	{
		get
		{
			return m_DefaultDessertType;	
		}
	}
	
	/// <summary>
	/// May return null after UnloadIngredients, until LoadIngredients runs again.
	/// </summary>
	public Dictionary< string, Ingredient> Ingredients
	{
		get
		{
			return m_Ingredients;	
		}
	}
	
	public Dictionary<string, RecipeIngredient> CurrentRecipeIngredients
	{
		get
		{
			return m_RecipeIngredients;
		}
	}
	
	public Dictionary<string, RecipeItem> PersistantIngredients
	{
		get
		{
			return (m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.INGREDIENT) ? m_PersistentItems[BakingEnums.eComponentTypes.INGREDIENT] : null);
		}
	}
	
	public Dictionary<BakingEnums.eComponentTypes, Dictionary<string, RecipeItem>> PersistentItems
	{
		get
		{
			return m_PersistentItems;
		}
	}
	
	public Dictionary<string, object> PersistentParameters
	{
		get
		{
			return m_PersistentParameters;
		}
	}
	
	public Recipe Recipe
	{
		get
		{
			return m_Recipe;
		}
	}
	
	public SpecialOrder NewlyCompletedSpecialOrder
	{
		get
		{
			return m_NewlyCompletedSpecialOrder;
		}
		set
		{
			m_NewlyCompletedSpecialOrder = value;
		}
	}
	
	public string RecipeLang
	{
		get
		{
			return m_RecipeLang;
		}
		set
		{
			m_RecipeLang = value;
		}
	}

	/// <summary>
	/// While a recipe is loaded this is its name. After UnloadRecipe it is the name ExitRecipe
	/// saved, or null if ExitRecipe never ran with a recipe.
	/// </summary>
	public string LastRecipeName
	{
		get
		{
			return m_Recipe == null ? m_LastRecipeName : m_Recipe.RecipeName;
		}
	}
	
	public bool CompletedSpecialOrder
	{
		get
		{
			return m_CompletedSpecialOrder;
		}
		set
		{
			m_CompletedSpecialOrder = value;
		}
	}

	/// <summary>
	/// Quantities summed over all add-ingredients steps, keyed by ingredient type;
	/// PrepareRecipeIngredients fills it and the Add/Remove methods adjust it.
	/// </summary>
	private Dictionary<string, RecipeIngredient> m_RecipeIngredients = new Dictionary<string, RecipeIngredient>();
	/// <summary>
	/// Counts keyed by item name concatenated with step name, stored as boxed ints and serialized
	/// by SaveItemsToDisk.
	/// </summary>
	private Hashtable m_SavedItems = new Hashtable();
	
	/// <summary>
	/// Items kept across steps, grouped by component type and then by item ID; each one is parented
	/// under this manager's transform.
	/// </summary>
	private Dictionary<BakingEnums.eComponentTypes, Dictionary<string, RecipeItem>> m_PersistentItems = new Dictionary<BakingEnums.eComponentTypes, Dictionary<string, RecipeItem>>();
	private Dictionary<string, object> m_PersistentParameters = new Dictionary<string, object>();

	private Recipe m_Recipe;
	/// <summary>
	/// -1 means no step is open; LoadRecipe sets it to 0 before opening the first step.
	/// </summary>
	private int m_CurrentRecipeStepIndex = -1;
	private string m_DefaultDessertType = string.Empty;
	private SpecialOrder m_NewlyCompletedSpecialOrder = null;
	/// <summary>
	/// Set when LoadRecipe opens a recipe with steps; RecipeLoaded clears it so the music starts
	/// only once per load.
	/// </summary>
	private bool m_IsLoadingRecipe = false;
	private string m_LastRecipeName = null;
	private bool m_CompletedSpecialOrder = false;
	private string m_RecipeLang = "EN";
	
	/// <summary>
	/// A second RecipeManager destroys its own GameObject immediately, so the first one stays
	/// registered.
	/// </summary>
	protected void Awake()
	{
		if (m_Instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		m_Instance = this;
	}

	/// <summary>
	/// Only the registered instance tears down. Unity's overloaded null check treats a destroyed
	/// instance as null, so Instance and IsInstanceNull then see no manager.
	/// </summary>
	protected void OnDestroy()
	{
		if (m_Instance != this) return;
		Dispose();
		UnloadIngredients();
	}
	
	// ***************** static functions **************
	public static void Init()
	{
		// The ingredient catalog is loaded only when a new manager is created here, right after
		// Awake has registered it.
		if (m_Instance == null)
		{
			GameObject go = new GameObject("RecipeManager", typeof(RecipeManager));
			go.transform.position = Vector3.zero;
            LoadIngredients();
		}
	}

	/// <summary>
	/// Unloads the recipe and its persistent items, plus the VO window and pause panel if they
	/// exist; the static ingredient catalog is kept.
	/// </summary>
	public void Dispose()
	{
		UnloadRecipe();
		UnloadGameManagers();
	}

    /// <summary>
    /// Builds the recipe from PATH plus the name, so "Cake" reads "XML/Recipes/Cake". If the recipe
    /// has no steps, m_Recipe is still replaced but nothing else runs. The order matters:
    /// ingredient totals are summed first, and since they add to existing entries, UnloadRecipe is
    /// what clears them. The per-type dictionaries come next, because LoadStepPersistantObject
    /// indexes them without checking. Then OnRecipeBegin runs, and finally step 0 opens with
    /// recipeParameters as its step parameters.
    /// </summary>
    public void LoadRecipe(string recipeName, System.Collections.Generic.Dictionary<string, object> recipeParameters = null)
    {
		string file_path = PATH + recipeName;
		// The order completed by the recipe before is over: this recipe looks for its own.
		m_NewlyCompletedSpecialOrder = null;
		RecipeLang = LocalizationManager.Instance.Language;
		m_Recipe = new Recipe(recipeName, file_path);
		if (m_Recipe.NbRecipeSteps > 0)
		{
			m_IsLoadingRecipe = true;
			PrepareRecipeIngredients();
			InitializeComponentDictionnary();
			OnRecipeBegin();
			m_CurrentRecipeStepIndex = 0;
			GoToStep(m_CurrentRecipeStepIndex, true, recipeParameters);
		}
    }
	
	/// <summary>
	/// If AudioManager does not exist yet, the flag stays set so a later call can still start the
	/// music.
	/// </summary>
	public void RecipeLoaded()
	{
		if (m_IsLoadingRecipe && !AudioManager.IsInstanceNull)
		{
			m_IsLoadingRecipe = false;
			AudioManager.Instance.PlayBackgroundTheme("Music_IG_Music", true);
			AudioManager.Instance.StopVOSFX();
		}
	}

	/// <summary>
	/// Clears the current recipe state, including all persistent items and parameters, but keeps
	/// the saved-item counts and the last recipe name.
	/// </summary>
	public void UnloadRecipe()
	{
		m_Recipe = null;
		if (m_RecipeIngredients != null)
		{
			m_RecipeIngredients.Clear();
		}
		UnloadPersistentObjects();
		m_PersistentParameters.Clear();
	}

	/// <summary>
	/// Destroys and unregisters every persistent item whose recipe component declares index as its
	/// unload step. All components are first flattened into one map keyed by ID, and Dictionary.Add
	/// throws if two component types share an ID. Each type's items are then walked by position
	/// from last to first while entries are removed.
	/// </summary>
	public void UnloadStepPersistentObjects(int index)
	{
		if (m_Recipe == null) return;
		
		Dictionary<string,RecipeComponent> allComponents = new Dictionary<string,RecipeComponent>();
		
		foreach (KeyValuePair<BakingEnums.eComponentTypes, Dictionary<string,RecipeComponent>> entry in m_Recipe.Components)
		{
			foreach (KeyValuePair<string, RecipeComponent> comp in entry.Value)
			{
				allComponents.Add(comp.Key, comp.Value);
			}
		}


		foreach (KeyValuePair<BakingEnums.eComponentTypes, Dictionary<string,RecipeItem>> entry in m_PersistentItems)
		{
			for(int i = entry.Value.Count-1; i >= 0 ; i-- )
			{
				if (allComponents.ContainsKey(entry.Value.ElementAt(i).Value.ItemID))
				{
					if (allComponents[entry.Value.ElementAt(i).Value.ItemID].UnloadRecipeStepIndex == index)
					{
						GameObject.Destroy(entry.Value.ElementAt(i).Value.gameObject);
						m_PersistentItems[entry.Key].Remove(entry.Value.ElementAt(i).Value.ItemID);	
					}
				}
			}
		}
	}

	/// <summary>
	/// Null when no recipe is loaded or the index is still -1.
	/// </summary>
	public RecipeStep GetCurrentRecipeStep()
	{
		if (m_Recipe != null)
		{
			if (m_CurrentRecipeStepIndex >= 0)
			{
				return m_Recipe.GetRecipeStep(m_CurrentRecipeStepIndex);
			}
		}
		return null;
	}
	
	public RecipeStep GetPreviousRecipeStep()
	{
		if (m_Recipe != null)
		{
			if (m_CurrentRecipeStepIndex >= 1)
			{
				return m_Recipe.GetRecipeStep(m_CurrentRecipeStepIndex-1);
			}
		}
		return null;
	}
	
	/// <summary>
	/// Requires a loaded recipe, since m_Recipe is read without a null check; returns null when the
	/// current step is the last one.
	/// </summary>
	public RecipeStep GetNextRecipeStep()
	{
		if (m_CurrentRecipeStepIndex+1 < m_Recipe.NbRecipeSteps)
		{
			return m_Recipe.GetRecipeStep(m_CurrentRecipeStepIndex+1);
		}
		return null;
	}
	
	public void UnloadIngredients()
	{
		if (m_Ingredients != null)
		{
			m_Ingredients.Clear();
			m_Ingredients = null;	
		}
	}

	public void GoToNextStep()
	{
		GoToNextStep(null);
	}
	
	/// <summary>
	/// Skips forward over steps whose requirements are not met. For example, from step 2 with step
	/// 3 unmet and step 4 met, it goes to 4. The loop relies on GetRecipeStep returning null past
	/// the end, and that null makes GoToStep exit the recipe.
	/// </summary>
	public void GoToNextStep(Dictionary<string, object> parametersStep)
	{
		// we need to find the next step
		int nextStepIndex = m_CurrentRecipeStepIndex+1;
		while( (m_Recipe.GetRecipeStep(nextStepIndex) != null) && (m_Recipe.GetRecipeStep(nextStepIndex).AreRequirementsMet() == false))
		{
			nextStepIndex++;
		}
		GoToStep(nextStepIndex, true, parametersStep);
	}



	/// <summary>
	/// Tries the previous index without passing parameters. GoToStep then walks further back over
	/// steps that ask to be skipped when going back.
	/// </summary>
	public void GoToPreviousStep()
	{
		GoToStep(m_CurrentRecipeStepIndex-1, false);
	}
	
	/// <summary>
	/// Prefers the registered persistent tool. Otherwise it loads a fresh asset, and that asset is
	/// not registered unless the caller passes it to AddTool.
	/// </summary>
	public ApplianceTool GetTool(string toolName)
	{
		ApplianceTool tool =  GetRecipeItem<ApplianceTool>(toolName, BakingEnums.eComponentTypes.APPLIANCE_TOOL);
		if (tool == null)
		{
			return RecipeAssetsLoader.LoadAssetItem<ApplianceTool>(toolName, string.Empty);
		}
		return tool;
	}
	
	/// <summary>
	/// Returns null when the type or ID is absent, or when the stored item is not a T.
	/// </summary>
	public T GetRecipeItem<T>(string itemId, BakingEnums.eComponentTypes itemType) where T : RecipeItem
	{
		if (m_PersistentItems.ContainsKey(itemType) && m_PersistentItems[itemType].ContainsKey(itemId))
		{
			return (m_PersistentItems[itemType][itemId] as T);
		}
		return null;
	}
	
	/// <summary>
	/// Searches every component type by key. If nothing matches, it loads the item from the current
	/// recipe's components and registers it, or returns null when no component has that ID.
	/// </summary>
	public RecipeItem GetRecipeItem(string itemID)
	{
		foreach (var items in m_PersistentItems.Values)
		{
			foreach (var item in items)
			{
				if (itemID == item.Key)
				{
					return item.Value;
				}
			}
		}
		return LoadStepPersistantObject(itemID);
	}
	
	/// <summary>
	/// Results follow the order of the persistent dictionaries rather than the order of itemIDs,
	/// and loaded items are appended after them.
	/// </summary>
	public List<RecipeItem> GetRecipeItems(List<string> itemIDs)
	{
		List<RecipeItem> result = new List<RecipeItem>();
		List<string> remaining = new List<string>(itemIDs);
		string found = string.Empty;
		foreach (var items in m_PersistentItems.Values)
		{
			foreach (var item in items)
			{
				foreach(var itemId in remaining)
				{
					if (itemId.Equals(item.Key))
					{
						found = itemId;
						result.Add(item.Value);
					}
				}
				// Runs after each persistent item, removing the last ID that matched from the
				// working copy.
				remaining.Remove(found);
			}
		}
		// If every requested item was already persistent, those are returned without loading.
		if (remaining.Count == 0)
		{
			return result;
		}

		// Otherwise each remaining ID is loaded from the current recipe's components; an ID with
		// no component adds a null entry.
		foreach (var item in remaining)
		{
			result.Add(LoadStepPersistantObject(item));
		}
		return result;
	}
	
	/// <summary>
	/// Creates the tool dictionary on first use. The first tool registered under a name is kept,
	/// and a later one with the same name is neither stored nor reparented.
	/// </summary>
	public void AddTool(string applianceName, ApplianceTool appliance)
	{
		if (!m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.APPLIANCE_TOOL))
		{
			m_PersistentItems.Add(BakingEnums.eComponentTypes.APPLIANCE_TOOL, new Dictionary<string, RecipeItem>());	
		}
		if (!m_PersistentItems[BakingEnums.eComponentTypes.APPLIANCE_TOOL].ContainsKey(applianceName))
		{
			m_PersistentItems[BakingEnums.eComponentTypes.APPLIANCE_TOOL].Add(applianceName, appliance);
			appliance.transform.parent = this.transform;
		}	
	}

	public virtual bool IsPersistentTool(string toolName)
	{
		return ( m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.APPLIANCE_TOOL) && (m_PersistentItems[BakingEnums.eComponentTypes.APPLIANCE_TOOL].ContainsKey(toolName)) );
	}

	/// <summary>
	/// Destroys the GameObject even when the item is not registered under that type.
	/// </summary>
	public virtual void DestroyItem(RecipeItem recipeItem, BakingEnums.eComponentTypes itemType)
	{
		if (m_PersistentItems.ContainsKey(itemType))
		{
			m_PersistentItems[itemType].Remove(recipeItem.ItemID);
		}
		GameObject.Destroy(recipeItem.gameObject);
	}

	/// <summary>
	/// Looks in every type for the item's ID. The break stops enumerating a dictionary right after
	/// removing from it, which would otherwise make foreach throw InvalidOperationException.
	/// </summary>
	public virtual void DestroyItem(RecipeItem recipeItem)
	{
		foreach (KeyValuePair<BakingEnums.eComponentTypes, Dictionary<string, RecipeItem>> entry in m_PersistentItems)
		{
			foreach (KeyValuePair<string, RecipeItem> item in entry.Value)
			{
				if(item.Value.ItemID == recipeItem.ItemID)
				{
					entry.Value.Remove(recipeItem.ItemID);
					break;
				}
			}
		}
		GameObject.Destroy(recipeItem.gameObject);
	}

	/// <summary>
	/// Records the last recipe name and ends the first-time experience only when the recipe
	/// finished rather than being abandoned. It clears the saved-item counts, so SaveItemsToDisk
	/// must run before this for them to persist. The special-order flag is copied into the flow
	/// parameters and then reset. The recipe itself is not unloaded here; Dispose or EndRecipe does
	/// that.
	/// </summary>
	public void ExitRecipe(bool playerAbandonned = false)
	{
		Dictionary<string, object> parametersFlow = new Dictionary<string, object>();
		parametersFlow.Add(RECIPE_END_EVENT_KEY, playerAbandonned ? eEndEvents.STOPPED : eEndEvents.FINISHED);

		if (m_Recipe != null)
		{
			m_LastRecipeName = m_Recipe.RecipeName;
			if (!playerAbandonned)
			{
				m_Recipe.IsFirstTimeUserExperience = false;
			}
		}

		string endFlowAction = DEFAULT_END_FLOW_ACTION;
		bool trigger = true;
		
		m_SavedItems.Clear();

		parametersFlow.Add(SPECIAL_ORDER_STATUS, m_CompletedSpecialOrder);
		m_CompletedSpecialOrder = false;
		if (trigger)
		{
			FlowManager.Instance.TriggerAction(endFlowAction, parametersFlow);
		}
	}
	
	/// <summary>
	/// Disposes the live instance if one exists without creating one, then hides the pause panel
	/// immediately if it exists.
	/// </summary>
	public static void EndRecipe()
	{
		if (!IsInstanceNull)
		{
			RecipeManager.Instance.Dispose();
		}
		
		if (!BakingPausePanelController.IsInstanceNull)
		{
			BakingPausePanelController.Instance.HideImmediately();
		}
	}
	
	/// <summary>
	/// Falls back to 50 for an ingredient missing from the catalog.
	/// </summary>
	public float GetIngredientUnitToMillimeter(string ingredient)
	{
		if (m_Ingredients.ContainsKey(ingredient))
		{
			return m_Ingredients[ingredient].UnitToMl;
		}
		else
		{
			return 50f;
		}
	}

	/// <summary>
	/// The first call for a type fixes its unit, and later calls only add quantity. For example,
	/// flour 100 then flour 50 gives one entry of 150 in the first call's unit.
	/// </summary>
	public void AddIngredientToRecipe(string ingredientType, float quantity, BakingEnums.eIngredientUnit unit)
	{
		if (!m_RecipeIngredients.ContainsKey(ingredientType))
		{
			m_RecipeIngredients.Add(ingredientType, new RecipeIngredient(ingredientType, quantity, unit));
		}
		else
		{
			RecipeIngredient ingredient = m_RecipeIngredients[ingredientType];
			ingredient.AddQuantity(quantity);
			m_RecipeIngredients[ingredientType] = ingredient;
		}
	}

	/// <summary>
	/// Subtracts, and removes the entry once it reaches zero or below; for example 150 minus 150
	/// removes it. Unknown types are ignored.
	/// </summary>
	public void RemoveIngredientFromRecipe(string ingredientType, float quantity)
	{
		if (m_RecipeIngredients.ContainsKey(ingredientType))
		{
			m_RecipeIngredients[ingredientType].Quantity -= quantity;
			if (m_RecipeIngredients[ingredientType].Quantity <= 0f)
			{
				m_RecipeIngredients.Remove(ingredientType);
			}
		}
	}
	
	/// <summary>
	/// Passes true to BakingUtils.GetQuantity for the current recipe totals.
	/// </summary>
	public float GetRecipeCategoryMaxQuantity(BakingEnums.eIngredientCategory category)
	{
		return BakingUtils.GetQuantity(m_RecipeIngredients, category, true);
	}

	/// <summary>
	/// Only GenericBowl instances are stored; any other object is ignored. A bowl registered under
	/// an existing name replaces the earlier one.
	/// </summary>
	public virtual void RegisterRecipeItem(string itemName, object item)
	{
		
		if (item is GenericBowl)
		{
			
			if (!m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.BOWL))
			{
				m_PersistentItems.Add(BakingEnums.eComponentTypes.BOWL, new Dictionary<string, RecipeItem> ());	
			}
			if (m_PersistentItems[BakingEnums.eComponentTypes.BOWL].ContainsKey(itemName))
			{
				m_PersistentItems[BakingEnums.eComponentTypes.BOWL][itemName] = (item as GenericBowl);
			}
			else
			{
				m_PersistentItems[BakingEnums.eComponentTypes.BOWL].Add(itemName, (item as GenericBowl));
			}
		}
	}

	/// <summary>
	/// Like RegisterRecipeItem, this only acts on GenericBowl instances.
	/// </summary>
	public virtual void UnregisterRecipeItem(string itemName, object item)
	{
		if (item is GenericBowl)
		{
			if (m_PersistentItems.ContainsKey(BakingEnums.eComponentTypes.BOWL))
			{
				m_PersistentItems[BakingEnums.eComponentTypes.BOWL].Remove(itemName);
			}
		}
	}

	/// <summary>
	/// Determines whether this instance is the last step in the recipe.
	/// </summary>
	/// <returns><c>true</c> if this instance is last step; otherwise, <c>false</c>.</returns>
	public virtual bool IsLastStep()
	{
		// With 5 steps and index 4, 4 + 1 < 5 is false, so this returns true. It also returns true
		// when no recipe is loaded, and it does not look at requirements that GoToNextStep would
		// skip.
		return (m_Recipe == null || (!(m_CurrentRecipeStepIndex + 1 < m_Recipe.NbRecipeSteps)));
	}
	
	/// <summary>
	/// Matches the prefix anywhere in the ingredient type, not only at its start.
	/// </summary>
	public virtual bool ContainsFoodColoring()
	{
		foreach (RecipeIngredient ri in CurrentRecipeIngredients.Values)
		{
			if (ri.IngredientType.Contains(FOOD_COLORING_PREFIX))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Requires a current step, since GetCurrentRecipeStep is dereferenced directly.
	/// </summary>
	public void LoadStepPersistantObject()
	{
		foreach(string componentName in GetCurrentRecipeStep().StepComponents.Keys )
		{
			LoadStepPersistantObject(componentName);
		}
	}

	/// <summary>
	/// Looks up the component by ID across all types and indexes m_PersistentItems by its type
	/// without a check, so LoadRecipe must have created the dictionaries. An ID that is already
	/// registered returns null rather than the existing item. A new item is tagged with its ID and
	/// copy source, parented under the manager, set to z = 0, deactivated and registered. It
	/// returns null when the asset fails to load.
	/// </summary>
	public RecipeItem LoadStepPersistantObject(string componentName)
	{
		RecipeComponent component = GetRecipeComponent(componentName);

		if (component != null && !m_PersistentItems[component.ComponentType].ContainsKey(component.ID))
		{
			RecipeItem itemComp = RecipeAssetsLoader.LoadAssetItem<RecipeItem>(component.PrefabName, BakingEnums.EnumToAssetName(component.ComponentType.ToString()));
			if (itemComp != null)
			{
				itemComp.ItemID = component.ID;
				itemComp.CopyFromID = component.CopyFrom;
				itemComp.transform.parent = this.transform;
				itemComp.transform.position = new Vector3(itemComp.transform.position.x, itemComp.transform.position.y, 0);
				itemComp.gameObject.SetActive(false);
				m_PersistentItems[component.ComponentType].Add(component.ID, itemComp);
			}
			return itemComp;
		}
		return null;
	}

	/// <summary>
	/// The key is the plain concatenation, so "Sprinkles" and "Decorate" count under
	/// "SprinklesDecorate".
	/// </summary>
	public virtual void AddToSaveItemList(string item, string step)
	{
		if (m_SavedItems.ContainsKey(item + step))
		{
			m_SavedItems[item + step] = Convert.ToInt32(m_SavedItems[item + step]) + 1;
		}
		else
		{
			m_SavedItems.Add(item + step, 1);
		}
	}
	
	/// <summary>
	/// Decrements the count and drops the key once it reaches zero; unknown keys are ignored.
	/// </summary>
	public virtual void RemoveFromSaveItemList(string item, string step)
	{
		if (m_SavedItems.ContainsKey(item + step))
		{
			int currentCount = Convert.ToInt32(m_SavedItems[item + step]) - 1;
			if (currentCount <= 0)
			{
				m_SavedItems.Remove(item + step);
			}
			else
			{
				m_SavedItems[item + step] = currentCount;
			}
		}
	}
	
	/// <summary>
	/// Saves the counts as JSON under the recipe name in upper case plus "_SAVED_DATA"; this
	/// requires a loaded recipe.
	/// </summary>
	public virtual void SaveItemsToDisk()
	{
		SaveManager.Instance.Save(string.Format("{0}_SAVED_DATA", m_Recipe.RecipeName.ToUpper()), MiniJSON.jsonEncode(m_SavedItems));
	}
	
	/// <summary>
	/// The key is not upper-cased here, so the caller must pass the recipe name in the form it was
	/// saved under. Every saved key containing stepName yields its item name, repeated once per
	/// count. For example, {"SprinklesDecorate": 2} with "Decorate" gives ["Sprinkles",
	/// "Sprinkles"]. Returns null when nothing decodes to a Hashtable.
	/// </summary>
	public string[] GetItemsFromStep(string recipeName, string stepName)
	{
		string key = string.Format("{0}_SAVED_DATA",recipeName);
		string jsonHashtable = SaveManager.Instance.Load(key, string.Empty);
		Hashtable ht = MiniJSON.jsonDecode(jsonHashtable) as Hashtable;
		if (ht == null)
		{
			return null;
		}

		string itemName = string.Empty;
		List<string> toReturn = new List<string>();
		foreach (string htKey in ht.Keys)
		{
			if (htKey.Contains(stepName))
			{
				itemName = htKey.Replace(stepName, string.Empty);
				for (int i = 0; i < Convert.ToInt32(ht[htKey]); i++)
				{
					toReturn.Add(itemName);
				}
			}
		}
		return toReturn.ToArray();
	}

	public void OnStepOpening()
	{
		if (OnRecipeStepStarted != null)
		{
			OnRecipeStepStarted(GetCurrentRecipeStep(), null);
		}
	}
	
	public void OnStepClosing()
	{
		if (OnRecipeStepClosing != null)
		{
			OnRecipeStepClosing(GetCurrentRecipeStep(), null);
		}
	}
	
	/// <summary>
	/// Adding and removing both raise OnAddedItemsChanged with the current step as sender.
	/// </summary>
	public void OnItemAddedToRecipe(string item)
	{
		if (OnAddedItemsChanged != null)
		{
			OnAddedItemsChanged(GetCurrentRecipeStep(), null);
		}
	}
	
	public void OnItemRemovedFromRecipe(string item)
	{
		if (OnAddedItemsChanged != null)
		{
			OnAddedItemsChanged(GetCurrentRecipeStep(), null);
		}
	}

	private void UnloadGameManagers()
	{
		if (!BakingVOController.IsInstanceNull)
		{
			BakingVOController.Instance.UnloadVOWindow ();
		}
		if (!BakingPausePanelController.IsInstanceNull)
		{
			BakingPausePanelController.Instance.UnloadPausePanel();
		}
	}
	
	/// <summary>
	/// DestroyImmediate removes the objects before the dictionaries are cleared, and the null check
	/// skips items Unity has already destroyed. The outer map is emptied too, so the next
	/// LoadRecipe must recreate the per-type dictionaries.
	/// </summary>
	private void UnloadPersistentObjects()
	{
		foreach (var items in m_PersistentItems.Values)
		{
			foreach (var item in items.Values)
			{
				if (item != null)
				{
					DestroyImmediate(item.gameObject);
				}
			}
			items.Clear();
		}
		m_PersistentItems.Clear();
	}

	public Texture2D m_LunchBoxSurface;
	public Texture2D m_LunchBoxSurfaceStickers;
	public Texture2D m_LunchBoxSurfaceThumbnail;
	public Texture2D m_LunchBoxSurfaceThumbnailStickers;
	public Texture2D m_LunchBoxSurfaceGlitter;
	public static int m_GalleryItemIndex;
	
	/// <summary>
	/// Going back, the loop walks over steps that ask to be skipped on previous, stopping at index
	/// 0. For example, from 5 with steps 5 and 4 skippable, it lands on 3. Only forward moves
	/// replace the step's parameters. A null step exits the recipe as finished. Otherwise the
	/// step's scene name is triggered as a flow action carrying the step and the navigation
	/// direction.
	/// </summary>
	private void GoToStep(int index, bool isGoToNext = true, System.Collections.Generic.Dictionary<string, object> parameters = null)
	{
		Dictionary<string, object> parametersStep = new Dictionary<string, object>();
		RecipeStep step = m_Recipe.GetRecipeStep(index);
		if (!isGoToNext && (step != null))
		{
			while (step.ShouldSkipStepOnPrevious() && (index > 0))
			{
				index--;
				step = m_Recipe.GetRecipeStep(index);
			}
		}
		if (step != null)
		{
			string stepSceneName = step.StepSceneName;
			m_CurrentRecipeStepIndex = index;
			parametersStep.Add("STEP", step);
			if (isGoToNext)
			{
				parametersStep.Add("STEP_NAVIGATION_KEY", "NEXT_STEP");
				
				step.StepParameters = parameters;
			}
			else
			{
				parametersStep.Add("STEP_NAVIGATION_KEY", "PREVIOUS_STEP");
			}
			FlowManager.Instance.TriggerAction(stepSceneName, parametersStep);
		}
		else
		{
			ExitRecipe();
		}
	}
	
	/// <summary>
	/// Adds an empty dictionary for each component type not yet present and keeps existing ones.
	/// </summary>
	private void InitializeComponentDictionnary()
	{
		foreach (BakingEnums.eComponentTypes enumType in Enum.GetValues(typeof(BakingEnums.eComponentTypes)))
		{
			if (!m_PersistentItems.ContainsKey(enumType))
			{
				m_PersistentItems.Add(enumType, new Dictionary<string, RecipeItem>());	
			}
		}
	}

	/// <summary>
	/// Returns the first component with a matching ID in any type, or null; this requires a loaded
	/// recipe.
	/// </summary>
	private RecipeComponent GetRecipeComponent(string componentName)
	{
		foreach (Dictionary<string,RecipeComponent> components in m_Recipe.Components.Values)
		{
			foreach (RecipeComponent comp in components.Values)
			{
				if (comp.ID == componentName)
				{
					return comp;
				}
			}
		}
		return null;
	}

	
	/// <summary>
	/// Each add-ingredients step maps an ingredient to several entries, and every entry's quantity
	/// is added to the recipe total.
	/// </summary>
	private void PrepareRecipeIngredients()
	{
		for (int i = 0; i < m_Recipe.NbRecipeSteps; i++)
		{
			if (m_Recipe.GetRecipeStep(i) is AddIngredientsRecipeStep)
			{
				AddIngredientsRecipeStep step = m_Recipe.GetRecipeStep(i) as AddIngredientsRecipeStep;
				foreach (var ingredient in step.ToAddIngredientsList)
				{
					foreach (var tool in ingredient.Value)
					{
						AddIngredientToRecipe(ingredient.Key, tool.Quantity, tool.QuantityUnit);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the Resources text asset at XML/Recipes/Ingredients; if it is missing, an error is
	/// logged and the catalog is left untouched. Each ingredient element gives a name, an optional
	/// single-item flag and name/value attribute pairs. bool.Parse throws on text that is not a
	/// boolean, and a repeated attribute name throws from Add. A repeated ingredient name is
	/// logged, and the first definition is kept.
	/// </summary>
	private static void LoadIngredients()
	{
		string fullPath = PATH + "Ingredients";
		TextAsset textAssetToLoad = Resources.Load(fullPath) as TextAsset;
		if (textAssetToLoad == null)
		{
			Debug.LogError(" The path ingredients.xml doesn't exist ");
		}
		else
		{
			if (m_Ingredients == null)
			{
				m_Ingredients = new Dictionary<string, Ingredient>();
			}
			var doc = new SecurityParser ();
			doc.LoadXml (textAssetToLoad.text);
			var sec = doc.ToXml ();
			if (sec != null) {
				var ingredients = sec.GetElementsByTagName ("ingredient");
				foreach (SecurityElement ingredient in ingredients) {
					string ingredientName = ingredient.Attribute ("name");
					bool isSingleItem = false;
					if (ingredient.Attributes.ContainsKey(SINGLE_ITEM_ATTRIBUTE))
					{
						isSingleItem = bool.Parse(ingredient.Attribute(SINGLE_ITEM_ATTRIBUTE));
					}
					var attributes = ingredient.GetElementsByTagName ("attributes");
					Dictionary <string, string> att = new Dictionary <string, string>();
					foreach (SecurityElement attribute in attributes) {
						att.Add (attribute.Attribute ("name"), attribute.Attribute ("value"));
					}
					
					if (!m_Ingredients.ContainsKey (ingredientName)) {
						m_Ingredients.Add (ingredientName, new Ingredient (ingredientName, att, isSingleItem));
					} else {
						Debug.LogError("****** RecipeManager, LoadIngredients: " + ingredientName + " is not a valid ingredient as another ingredient has the same ID.");
					}
				}
			}
		}
	}

	/// <summary>
	/// Reset to false by OnRecipeBegin at every recipe start.
	/// </summary>
	private bool m_HideChallenge = false;
	public bool HideChallenge
	{
	    get { return m_HideChallenge; }
	    set { m_HideChallenge = value; }
	}
	
	public string m_LunchBoxID = string.Empty;
	public SpecialOrder m_LastSpecialOrder;
	public static bool m_StickerHintHasPlayed;
	public static string m_LastRewardEarned = NO_REWARD_EARNED;
	public const string NO_REWARD_EARNED = "noreward";
	
	public const string LUNCH_BOX_SHAPE_STEP_NICK_NAME = "LunchBoxShape";
	public const string LUNCH_BOX_DRAWING_STEP_NICK_NAME = "LunchBoxDrawing";
	public const string LUNCH_BOX_BACKGROUND_STEP_NICK_NAME = "LunchBoxBackground";
	public const string LUNCH_BOX_STICKER_STEP_NICK_NAME = "LunchBoxSticker";

	/// <summary>
	/// When this configuration value is true, the drawing and background steps are swapped at
	/// recipe start; the next key sets the layer-order flag.
	/// </summary>
	private const string STEP_SWITCH_CONFIGURATIONS_KEY = "LunchBoxBackgroundPatternBeforeDrawing";
	private const string DRAWING_BACKGROUND_LAYER_SWAP_CONFIGURATIONS_KEY = "LunchBoxBackgroundPatternOnTopOfDrawing";
	private bool m_LunchBoxBackgroundOnTopOfDrawing = false;
	public bool LunchBoxBackgroundOnTopOfDrawing
	{
		get { return m_LunchBoxBackgroundOnTopOfDrawing; }
	}

	/// <summary>
	/// Runs from LoadRecipe before step 0 opens, so the step swap takes effect before navigation.
	/// It then sends telemetry: the start, a paid or trial start depending on whether the user has
	/// purchased products, a timer, and one event per filtered special-order request.
	/// </summary>
	private void OnRecipeBegin()
	{
		if (ConfigurationManager.Instance.GetBoolValue(STEP_SWITCH_CONFIGURATIONS_KEY, false))
		{
			RecipeManager.Instance.Recipe.SwitchRecipeStepOrder(LUNCH_BOX_DRAWING_STEP_NICK_NAME, LUNCH_BOX_BACKGROUND_STEP_NICK_NAME);
		}
		m_LunchBoxBackgroundOnTopOfDrawing = ConfigurationManager.Instance.GetBoolValue(DRAWING_BACKGROUND_LAYER_SWAP_CONFIGURATIONS_KEY, false);
		m_HideChallenge = false;
		
		Telemetry.RecipeStarted(this.Recipe.RecipeName);
		bool purchases = InAppStoreController.Instance.HasUserPurchasedProducts();
		
		if (purchases)
		{
			Telemetry.RecipePaidStarted(this.Recipe.RecipeName);
		}
		else
		{
			Telemetry.RecipeTrialStarted(this.Recipe.RecipeName);
		}
		
		Telemetry.RecipeStartTimer(this.Recipe.RecipeName);
		
		if (this.Recipe.CurrentSpecialOrder != null && this.Recipe.CurrentSpecialOrder.Requests != null)
		{
			IList<SpecialOrderRequest> requests = Business.SpecialOrder.SpecialOrderRequestQuery.FilterItems(this.Recipe.CurrentSpecialOrder.Requests).ToList();
			
			foreach(SpecialOrderRequest request in requests)
			{
				Telemetry.RecipeRequest(request.RequestValue);
			}
		}
	}

}
