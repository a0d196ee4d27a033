using UnityEngine;
using System.Collections;
using Mono.Xml;
using System.Collections.Generic;
using System.Security;
using System;
using TelraTia.Extensions;


/// <summary>
/// Holds one recipe loaded from bundled XML: its components grouped by type, its ordered steps, and
/// the text keys used to build the gallery ingredient and instruction lists.
/// </summary>
public class Recipe
{
	// tag are not localized
    private const string INGREDIENT_KEY = "ingredientKey";
    private const string INSTRUCTION_KEY = "instructionKey";
    private const string SCROLLDATA_PATH = "Prefabs/GameScene/Tray/ScrollData/";
	protected string m_RecipeName = string.Empty;
    /// <summary>
    /// Components are keyed first by type, then by name. A name only has to be unique within its
    /// type.
    /// </summary>
    protected Dictionary<BakingEnums.eComponentTypes, Dictionary<string, RecipeComponent>> m_Components = new Dictionary<BakingEnums.eComponentTypes, Dictionary<string, RecipeComponent>>();
	protected List<RecipeStep> m_RecipeSteps = new List<RecipeStep>();
	protected Dictionary<string, string> m_SelectedAppliances = new Dictionary<string, string>();
	protected string m_InstructionKey  = string.Empty;
    protected string m_IngredientKey = string.Empty;
    protected SpecialOrder m_CurrentSpecialOrder;

    #region IsFirstTimeUserExperience logic
    /// <summary>
    /// Appended to the recipe name to form a per-recipe save key, so each recipe keeps its own
    /// first-time flag.
    /// </summary>
    private const string IS_FIRST_TIME_USER_EXPERIENCE_SAVE_KEY_SUFFIX = "_IsFirstTimeUserExperience";
    private const string FIRST_TIME_USER_EXPERIENCE_ENABLED_CONFIG_KEY = "FirstTimeUserExperienceEnabled";

    protected bool m_IsFirstTimeUserExperience;
    #endregion

    #region Recipe Loading


    /// <summary>
    /// Recipe constructor.
    /// </summary>
    /// <param name="path">Path.</param>
    public Recipe(string recipeName, string path)
    {
        m_RecipeName = recipeName;
        // Loading runs inside the constructor, so a subclass override of LoadRecipe runs before
        // the subclass's own constructor body has set its fields.
        LoadRecipe(path);
    }
    /// <summary>
    /// initialize the recipe according to the xml file
    /// </summary>
    /// <param name="path"></param>
    protected virtual void LoadRecipe(string path)
    {
        // If the resource is missing, the method returns early. The recipe then has no components,
        // no steps and empty text keys, but the object is still constructed.
        TextAsset xmlFile = Resources.Load(path) as TextAsset;
        if (xmlFile == null)
        {
            Debug.LogError(" The path to recipe named " + path + " doesn't exist ");
            return;
        }

        #region IsFirstTimeUserExperience logic
        // Don't use the LEARN_NEW_RECIPE_SAVE_KEY here because the value is not the same and won't be reset properly if the result is false and not true.
        if (!string.IsNullOrEmpty(m_RecipeName))
        {
            // A recipe that has never been saved reads as first-time, because the load default is
            // true. A null or empty recipe name skips this step and leaves the flag false.
            string saveKey = m_RecipeName + IS_FIRST_TIME_USER_EXPERIENCE_SAVE_KEY_SUFFIX;
            m_IsFirstTimeUserExperience = SaveManager.Instance.Load(saveKey, true);
        }
        #endregion

        SecurityParser securityParser = new SecurityParser();
        securityParser.LoadXml(xmlFile.text);
        SecurityElement root = securityParser.ToXml();

        // Components and steps must both be loaded before unload indices can be assigned, because
        // that pass scans the steps for each component ID.
        LoadComponents(root);
        LoadSteps(root);
        AssignUnloadIndexToRecipeComponent();
        //load recipe key
        if (root.Attributes != null)
        {
            if (root.Attributes.Contains(INGREDIENT_KEY))
            {
                m_IngredientKey = root.Attribute(INGREDIENT_KEY);
            }
            if (root.Attributes.Contains(INSTRUCTION_KEY))
            {
                m_InstructionKey = root.Attribute(INSTRUCTION_KEY);
            }
        }
    }
    /// <summary>
    /// The finalizer only clears and drops the two collections. It runs on the garbage collector's
    /// schedule, not when the recipe stops being used.
    /// </summary>
    ~Recipe()
    {
        if (m_Components != null)
        {
            m_Components.Clear();
            m_Components = null;
        }
        if (m_RecipeSteps != null)
        {
            m_RecipeSteps.Clear();
            m_RecipeSteps = null;
        }
    }
    /// <summary>
    /// load the recpie steps that will be displayed by the stepViews contained in the mainMachines
    /// </summary>
    /// <param name="root"></param>
    private void LoadSteps(SecurityElement root)
    {

        // A root with no "steps" child makes stepNode null, and the next line then throws. Unlike
        // LoadComponents, this method has no null guard.
        SecurityElement stepNode = root.SearchForChildByTag("steps");
        ArrayList stepNodes = stepNode.Children;
        int i = 0;
        foreach (SecurityElement node in stepNodes)
        {
            RecipeStep step = RecipeStepBuilder.BuildStep(node, this);
            // StepIndex is the position at load time. SwitchRecipeStepOrder and RemoveRecipeStep
            // later move entries in the list without updating this value.
            step.StepIndex = i;
            m_RecipeSteps.Add(step);
            i++;
        }
    }
    /// <summary>
    /// Load Components to be intiantiate in a recipe
    /// </summary>
    /// <param name="root"></param>
    private void LoadComponents(SecurityElement root)
    {
        SecurityElement componentsNode = root.SearchForChildByTag("Components");
        if (componentsNode != null)
        {
            ArrayList componentNodes = componentsNode.GetElementsByTagName("Component");
            foreach (SecurityElement node in componentNodes)
            {
                string name = node.Attribute("name");
                string prefabName = node.Attribute("prefabName");
                string type = node.Attribute("type");
                // Enum.Parse throws if the type attribute is missing or is not a member name.
                // Matching is case-sensitive.
                BakingEnums.eComponentTypes newType = (BakingEnums.eComponentTypes)System.Enum.Parse(typeof(BakingEnums.eComponentTypes), type);
                if (!m_Components.ContainsKey(newType))
                {
                    m_Components.Add(newType, new Dictionary<string, RecipeComponent>());
                }
                if (m_Components[newType].ContainsKey(name))
                {
                    Debug.LogWarning("component named " + name + " of type " + newType + " is already registered");
                    // This is a return, not a continue. A duplicate name within a type stops
                    // loading of every later component in the file.
                    return;
                }
                RecipeComponent component = new RecipeComponent(name, prefabName, newType);
                if (node.Attributes.ContainsKey("copyFrom"))
                {
                    component.CopyFrom = node.Attribute("copyFrom");
                }
                m_Components[newType].Add(name, component);
            }
        }
    }

    /// <summary>
    /// For each component, records the last step index that references it, either as a step
    /// component key or as an action's item ID. Example: an ID used in steps 0, 2 and 4 ends with
    /// 4. A component never referenced keeps -1.
    /// </summary>
    private void AssignUnloadIndexToRecipeComponent()
    {
        foreach(Dictionary<string, RecipeComponent> dicOfType in m_Components.Values)
        {
            foreach (RecipeComponent recipeComp in dicOfType.Values)
            {
                string compID = recipeComp.ID;
                for (int i = 0; i < m_RecipeSteps.Count; ++i)
                {
                    Dictionary<string, string> stepComponents = m_RecipeSteps[i].StepComponents;
                    foreach(KeyValuePair<string,string> compItem in stepComponents)
                    {
                        if (compItem.Key == compID)
                            recipeComp.UnloadRecipeStepIndex = i;
                    }

                    List<RecipeAction> recipeActions = m_RecipeSteps[i].Actions;
                    foreach (RecipeAction action in recipeActions)
                    {
                        if (action.ItemID == compID)
                            recipeComp.UnloadRecipeStepIndex = i;
                    }
                }
            }
        }
    }
    #endregion

    #region properties
	/// <summary>
	/// The name of the recipe. The recipe name must be unique, as it is used to load the XML files.
	/// </summary>
	/// <value>The name of the recipe.</value>
	public string RecipeName{ get{ return m_RecipeName; } }
    /// <summary>
    /// get the bowl dictionary 
    /// </summary>
    public Dictionary<string, RecipeComponent> Bowls
    {
        // The typed accessors return null, not an empty dictionary, when the recipe defines no
        // component of that type.
        get { return m_Components.ContainsKey(BakingEnums.eComponentTypes.BOWL) ? m_Components[BakingEnums.eComponentTypes.BOWL] : null;}
    }
    public Dictionary<BakingEnums.eComponentTypes, Dictionary<string, RecipeComponent>> Components
    {
        get { return m_Components; }
    }
    /// <summary>
    /// get the Desserts dictionary 
    /// </summary>
    public Dictionary<string, RecipeComponent> Desserts
    {
        get { return m_Components.ContainsKey(BakingEnums.eComponentTypes.DESSERT) ? m_Components[BakingEnums.eComponentTypes.DESSERT] : null;   }
    }
    /// <summary>
    /// get the Tools dictionary 
    /// </summary>
    public Dictionary<string, RecipeComponent> Tools
    {
        get { return m_Components.ContainsKey(BakingEnums.eComponentTypes.APPLIANCE_TOOL) ? m_Components[BakingEnums.eComponentTypes.APPLIANCE_TOOL] : null;   }
    }
    /// <summary>
    /// get the CustomRecipeItems dictionary 
    /// </summary>
    public Dictionary<string, RecipeComponent> CustomRecipeItems
    {
        get { return m_Components.ContainsKey(BakingEnums.eComponentTypes.RECIPE_ITEM) ? m_Components[BakingEnums.eComponentTypes.RECIPE_ITEM] : null; }
    }

    public string InstructionKey
    {
        get { return m_InstructionKey; }
    }
    public string IngredientKey
    {
        get { return m_IngredientKey; }
    }
    public int NbRecipeSteps
    {
        get { return m_RecipeSteps.Count; }
    }
    public Dictionary<string, string> SelectedAppliances
    {
        get { return m_SelectedAppliances; }
    }

    /// <summary>
    /// Gets the current special order.
    /// </summary>
    /// <value>The current special order.</value>
    public SpecialOrder CurrentSpecialOrder
    {
        // Looks up and caches the first incomplete special order on first access. If the lookup
        // returns null, it runs again on every access.
        get { return m_CurrentSpecialOrder == null ? FindNextRecipeOrder() : m_CurrentSpecialOrder; }
    }
    /// <summary>
    /// If this is the first time the recipe is played, then it is considered to be the recipe used for Learning Session.
    /// </summary>
    public bool IsFirstTimeUserExperience
    {
        // The saved flag counts only when the config value is also enabled, and that value
        // defaults to false. Before the configuration manager exists, the saved flag alone
        // decides.
        get 
        {
            if (ConfigurationManager.IsInstanceNull)
            {
                return m_IsFirstTimeUserExperience;
            }
            else
            {
                return m_IsFirstTimeUserExperience && ConfigurationManager.Instance.GetBoolValue(FIRST_TIME_USER_EXPERIENCE_ENABLED_CONFIG_KEY, false);
            }
        }
        set
        {
            // The setter saves only on an actual change and only when the recipe has a name. The
            // config gate in the getter plays no part here.
            if (value != m_IsFirstTimeUserExperience)
            {
                m_IsFirstTimeUserExperience = value;
                if (!string.IsNullOrEmpty(m_RecipeName))
                {
                    string saveKey = m_RecipeName + IS_FIRST_TIME_USER_EXPERIENCE_SAVE_KEY_SUFFIX;
                    SaveManager.Instance.Save(saveKey, m_IsFirstTimeUserExperience);
                }
            }
        }
    }

    #endregion
    #region methods
    /// <summary>
    /// get a recipe step from its index ,null if the index is out of array bounds 
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public RecipeStep GetRecipeStep(int index)
    {
        if (index > -1 && index < m_RecipeSteps.Count)
        {
            return m_RecipeSteps[index];
        }
        return null;
    }
    /// <summary>
    /// get a recipe step from its nickname,null if no step has this nickname 
    /// </summary>
    /// <param name="nickName"></param>
    /// <returns></returns>
    public RecipeStep GetRecipeStep(string nickName)
    {
        foreach (RecipeStep step in m_RecipeSteps)
        {
            if (step.StepNickName == nickName)
                return step;
        }
        return null;
    }
    /// <summary>
    /// Swaps the positions of the two steps with the given nicknames.
    /// </summary>
    /// <param name="nicknameA">The nickname of the first step.</param>
    /// <param name="nicknameB">The nickname of the second step.</param>
    public void SwitchRecipeStepOrder(string nicknameA, string nicknameB)
    {
        int indexA = -1;
        int indexB = -1;
        // If both nicknames match the same step, only indexA is set. A nickname that occurs more
        // than once resolves to its last occurrence.
        for (int i = 0; i < m_RecipeSteps.Count; ++i)
        {
            if (m_RecipeSteps[i].StepNickName.Equals(nicknameA))
            {
                indexA = i;
            }
            else if (m_RecipeSteps[i].StepNickName.Equals(nicknameB))
            {
                indexB = i;
            }
        }

        // Switch step if its good to go !
        if (m_RecipeSteps.Count > 2 && indexA != -1 && indexB != -1)   // -1 means step nickname not found!
        {
            RecipeStep tempStep = m_RecipeSteps[indexA];
            m_RecipeSteps[indexA]   = m_RecipeSteps[indexB];
            m_RecipeSteps[indexB]   = tempStep;
        }
    }

    public void RemoveRecipeStep(string stepNickname)
    {
        // An unknown nickname passes null to Remove, which returns false and leaves the list
        // unchanged.
        m_RecipeSteps.Remove(GetRecipeStep(stepNickname));
    }
    /// <summary>
    /// Return the list of icing hexadecimal colors as Color
    /// </summary>
    public virtual List<Color> GetIcingColors(string icingStepNickName, string scrollDataName = "IcingScrollData")
    {
        List<Color> icingColors = new List<Color>();
        RecipeStep icingStep = GetRecipeStep(icingStepNickName);
        // The scroll data is loaded from Resources at SCROLLDATA_PATH plus the given name on every
        // call.
        ScrollData icingScrollData = Resources.Load<ScrollData>(SCROLLDATA_PATH + scrollDataName);

        if (icingStep != null && icingScrollData != null)
        {
            foreach (string itemId in icingStep.AddedItems.Keys)
            {
                if (!string.IsNullOrEmpty(itemId))
                {
                    ScrollDataItem item = icingScrollData.GetScrollDataItemItemByItemId(itemId);

                    if (item != null)
                    {
                        // The "as" cast gives null if the item is not an IcingScrollDataItem, and
                        // reading the colour then throws.
                        icingColors.Add((item as IcingScrollDataItem).m_InlineColor);
                    }
                }
            }
        }

        return icingColors;
    }

    /// <summary>
    /// Return the list of fruit hexadecimal colors as Color
    /// </summary>
    public virtual List<Color> GetFruitsColors(string fruitCuttingStepNickName)
    {
        List<Color> fruitColors = new List<Color>();
        RecipeStep fruitCuttingStep = GetRecipeStep(fruitCuttingStepNickName);

        if (fruitCuttingStep != null)
        {
            foreach (string itemId in fruitCuttingStep.AddedItems.Keys)
            {
                if (!string.IsNullOrEmpty(itemId))
                {
                    Ingredient fruitIngredient = null;
                    // Items with no matching ingredient are skipped, so the list can be shorter
                    // than the step's added items.
                    RecipeManager.Instance.Ingredients.TryGetValue(itemId, out fruitIngredient);

                    if (fruitIngredient != null)
                    {
                        fruitColors.Add(fruitIngredient.Tint);
                    }
                }
            }
        }
        return fruitColors;
    }

    /// <summary>
    /// Retrieve all the special orders for the current recipe, and return the next one.
    /// </summary>
    /// <returns>Returns the next recipe special order or null if no special order is found or all special orders are completed.</returns>
    protected SpecialOrder FindNextRecipeOrder()
    {
        m_CurrentSpecialOrder = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder();
        return m_CurrentSpecialOrder;
    }
    #endregion
}

/// <summary>
/// A named component definition from the recipe XML, with its prefab, its type and an optional
/// copyFrom source.
/// </summary>
public class RecipeComponent
{
    protected string m_ID = string.Empty;
    protected string m_PrefabName = string.Empty;
    protected string m_CopyFrom = string.Empty;
    protected BakingEnums.eComponentTypes m_ComponentType = BakingEnums.eComponentTypes.RECIPE_ITEM;
    public RecipeComponent(string id, string prefabName, BakingEnums.eComponentTypes type = BakingEnums.eComponentTypes.RECIPE_ITEM)
    {
        m_ID = id;
        m_PrefabName = prefabName;
        m_ComponentType = type;
    }
    public string ID
    {
        get { return m_ID; }
    }
    public string PrefabName
    {
        get { return m_PrefabName; }
    }
    public string CopyFrom
    {
        get { return m_CopyFrom; }
        set { m_CopyFrom = value; }
    }

    /// <summary>
    /// Set to -1 when no step references the component. Otherwise it is the last referencing step,
    /// as assigned by Recipe.AssignUnloadIndexToRecipeComponent.
    /// </summary>
    int m_UnloadRecipeStepIndex = -1;
    public int UnloadRecipeStepIndex
    {
        get { return m_UnloadRecipeStepIndex; }
        set { m_UnloadRecipeStepIndex = value; }
    }
    public BakingEnums.eComponentTypes ComponentType
    {
        get { return m_ComponentType; }
    }
}
