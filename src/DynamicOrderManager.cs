using System.Collections;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// Manager for dynamic orders, responsible for loading categories, dynamic orders, items and rewards from an XML file.
/// </summary>	
public class DynamicOrderManager
{
	//==============================
	// CONST
	//==============================
    /// <summary>
    /// XML Resources path name
    /// </summary>
    private const string XML_PATH = "XML/Recipes/DynamicOrders";
    
    /// <summary>
    /// Special tag name for our dynamic orders.
    /// </summary>
    private const string DYNAMIC_ORDER_TAG = "DynamicOrders";

    /// <summary>
    /// Attribute name for the recipe icon path.
    /// </summary>
    private const string DYNAMIC_ORDER_RECIPE_ICON_ATTRIBUTE = "recipeIconPath";

    /// <summary>
    /// Special tag name for our recipes.
    /// </summary>
    private const string RECIPE_TAG = "Recipe";

    /// <summary>
    /// Attribute name for all items, name.
    /// </summary>
    private const string NAME_ATTRIBUTE = "name";

    /// <summary>
    /// Attribute name for flag that indicates wether to sprite should be turned greyscale.
    /// </summary>
    private const string GREYSCALE_ATTRIBUTE = "isGreyscale";

    /// <summary>
    /// Attribute name for flag that indicates wether to force an item to level 1.
    /// </summary>
    private const string FORCE_LEVEL_1_ATTIRBUTE = "forceLevel1";

    /// <summary>
    /// Special tag name for preliminary items element used by recipe.
    /// </summary>
    private const string ITEM_PARENT_TAG = "Items";

    /// <summary>
    /// Special tag name for preliminary item element used by recipe.
    /// </summary>
    private const string ITEM_CATEGORY_TAG = "ItemCategory";

    /// <summary>
    /// Special element attribute name for item category type.
    /// </summary>
    private const string ITEM_CATEGORY_TYPE_TAG = "type";

    /// <summary>
    /// Special element attribute name for icon path.
    /// </summary>
    private const string ICON_PATH_ATTRIBUTE = "iconPath";

    /// <summary>
    /// Special element attribute name that flags an item category as unique.
    /// </summary>
    private const string ITEM_CATEGORY_UNIQUE_ATTRIBUTE = "unique";
    
    /// <summary>
    /// Special tag name for our challenges.
    /// </summary>
    private const string CHALLENGE_PARENT_TAG = "Challenges";

    /// <summary>
    /// Special tag name for challenges.
    /// </summary>
    private const string CHALLENGE_TAG = "Challenge";

    /// <summary>
    /// Attribute name for challenge level.
    /// </summary>
    private const string CHALLENGE_LEVEL_ATTRIBUTE = "level";

    /// <summary>
    /// Attribute name for challenge items.
    /// </summary>
    private const string CHALLENGE_ITEMS_ATTRIBUTE = "items";

    /// <summary>
    /// Attribute name for challenge locked items.
    /// </summary>
    private const string CHALLENGE_LOCKED_ITEMS_ATTRIBUTE = "lockedItems";

    /// <summary>
    /// Attribute name for challenge reward.
    /// </summary>
    private const string CHALLENGE_REWARD_ATTRIBUTE = "reward";

    /// <summary>
    /// Special tag name for our friends.
    /// </summary>
    private const string FRIEND_PARENT_TAG = "Friends";

    /// <summary>
    /// Special tag name for a friend.
    /// </summary>
    private const string FRIEND_TAG = "Friend";

    /// <summary>
    /// Special tag name for friend attribute
    /// </summary>
    private const string FRIEND_ATTRIBUTE = "friend";

    /// <summary>
    /// Special tag name for rewards
    /// </summary>
    private const string REWARDS_TAG = "Rewards";

    /// <summary>
    /// Special tag name for a reward
    /// </summary>
    private const string REWARD_TAG = "Reward";

    /// <summary>
    /// Special tag name for a reward category.
    /// </summary>
    private const string REWARDS_CATEGORY_TAG = "Category";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_NAME_SAVE_KEY = "ORDER_NAME";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_RECIPE_SAVE_KEY = "ORDER_RECIPE";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REQUEST_COUNT_SAVE_KEY = "ORDER_REQUEST_COUNT";

        /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REWARD_KEY = "ORDER_REQUEST_COUNT";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REQUEST_VALUE_SAVE_KEY = "CURRENTC_ORDER_REQUEST_VALUE_{0}";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REQUEST_TYPE_SAVE_KEY = "ORDER_REQUEST_TYPE_{0}";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REQUEST_ICON_PATH_SAVE_KEY = "ORDER_REQUEST_ICON_PATH_{0}";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REQUEST_SORT_KEY = "ORDER_REQUEST_SORT_{0}";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REQUEST_FRIEND_KEY = "FRIEND";

        /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string ORDER_REQUEST_REWARD_KEY = "REWARD";

    /// <summary>
    /// Confirmation save key
    /// </summary>
    private const string DATA = "DATA";

    //==============================
    // MEMBERS - PROTECTED
    //==============================

    /// <summary>
    /// The maximum number of special order requests to be defined in a recipe challenge. Use for positioning.
    /// </summary>
    private int m_MaxSpecialOrderRequests;

    /// <summary>
    /// The list of item categories.
    /// </summary>
    protected Dictionary<string, DynamicOrderItemCategory> m_ItemCategories = new Dictionary<string, DynamicOrderItemCategory>();

    /// <summary>
    /// The list of possible recipes.
    /// </summary>
    protected Dictionary<string, DynamicOrderRecipe> m_Recipes = new Dictionary<string, DynamicOrderRecipe>();

    /// <summary>
    /// The list of possible rewards.
    /// </summary>
    protected Dictionary<string, DynamicOrderReward> m_Rewards = new Dictionary<string, DynamicOrderReward>();

    /// <summary>
    /// The list of friends.
    /// </summary>
    protected List<string> m_Friends = new List<string>();

    /// <summary>
    /// The icon path for recipe icons.
    /// </summary>
    protected string m_RecipeIconPath = string.Empty;

    //==============================
    // METHODS - PUBLIC
    //==============================
    
    #region Singleton Code
    /// <summary>
    /// Private constructor for singleton implementation.
    /// </summary>
    private DynamicOrderManager() { LoadDynamicOrders(); }

    /// <summary>
    /// Singleton member.
    /// </summary>
    private static DynamicOrderManager m_Instance = null;

    /// <summary>
    /// Singleton property.
    /// </summary>
    public static DynamicOrderManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // This is created lazily, so the first access loads and parses the whole XML
                // synchronously.
                m_Instance = new DynamicOrderManager();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Returns the recipe icon path.
    /// </summary>
	public string RecipeIconPath
	{
		get
        {
            return m_RecipeIconPath;
        }
	}

    /// <summary>
    /// Destructor for singleton implementation.
    /// </summary>
    ~DynamicOrderManager() { m_Instance = null; }

    /// <summary>
    /// Unsubscribes from purchase notifications when the store still exists.
    /// </summary>
    public void OnDestroy()
    {
		// The store instance may already be destroyed during shutdown, so it is checked before
		// unsubscribing.
		if(!InAppStore.IsInstanceNull)
		{
        	InAppStore.Instance.m_PurchaseSucceeded -= new InAppStore.PurchaseSuccess(OnPurchaseSucceeded);
		}
    }
    #endregion
    
    /// <summary>
    /// Initialize method for delayed load, since this issue is linked to item lock information,
    /// the unlock information is not stored here, so initialization is delayed since the screen is created before
    /// loading data for the dynamic orders.
    /// </summary>
    public void Initialize()
    {
        // Calling this twice subscribes twice and re-adds every recipe's order, so it should run
        // once.
        InAppStore.Instance.m_PurchaseSucceeded += new InAppStore.PurchaseSuccess(OnPurchaseSucceeded);
        foreach (string recipe in m_Recipes.Keys)
        {
            // Passing false lets a saved order be restored instead of creating a new one, so
            // orders survive a restart.
            CreateNextDynamicOrder(recipe, false);
        }
    }
    
    /// <summary>
    /// Called by the SpecialOrderManager after a dynamic order is complete, this method unlocks the reward from the challenge.
    /// </summary>
    public void CompleteOrder(SpecialOrder completedOrder)
    {
        string recipeName;
        int orderLevel;
        // Order names are expected to be "<recipe>_<level>", for example "Burger_2" gives recipe
        // "Burger" and level 2.
        GetOrderDetails(completedOrder, out recipeName, out orderLevel);

        // This throws if the recipe parsed from the name is not in m_Recipes.
        m_Recipes[recipeName].CompleteChallenge(orderLevel);

        // A reward name that is empty or not defined in the XML is skipped instead of throwing.
        if (!string.IsNullOrEmpty(completedOrder.RewardName) && m_Rewards.ContainsKey(completedOrder.RewardName))
        {
            m_Rewards[completedOrder.RewardName].Unlock(true);
        }
        // A new order replaces the completed one, and passing true skips the saved copy.
        CreateNextDynamicOrder(recipeName, true);
    }

    /// <summary>
    /// Helper method to get the recipe name and level from an orders name.
    /// </summary>
    private void GetOrderDetails(SpecialOrder order, out string recipeName, out int orderLevel)
    {
        // A recipe name that itself contains '_' would split wrongly, and a name with no '_'
        // throws in int.Parse.
        string[] split = order.OrderName.Split(new char[] { '_' });
        recipeName = split[0];
        orderLevel = int.Parse(split[1]);
    }

    /// <summary>
    /// Called by ItemManager after an in app purchase unlocks new items, this method updates lock state of all items
    /// in dynamic orders and updates item categories.
    /// </summary>
    public void UpdateLockedItemInfo()
    {
        foreach (var recipe in m_Recipes.Values)
        {
            // Recipes are refreshed before categories.
            recipe.UpdateItemCategoryLockInfo();
        }
        foreach (var categoryList in m_ItemCategories.Values)
        {
            categoryList.UpdateLockInfo();
        }
    }

    /// <summary>
    /// Public access to get a reward from the list, used in the reward screen.
    /// </summary>
    public DynamicOrderReward GetRewardInfo(string rewardName)
    {
        if( m_Rewards.ContainsKey(rewardName))
        {
            return m_Rewards[rewardName];
        }
        return null;
    }

    /// <summary>
    /// Returns wether the reward has been unlocked
    /// </summary>
    public bool IsRewardUnlocked(string rewardName)
    {
        DynamicOrderReward reward = GetRewardInfo(rewardName);
        // Unknown reward names count as locked.
        return reward != null && reward.IsUnlocked;
    }

    /// <summary>
    /// Returns an item categories type.
    /// </summary>
    public string GetItemCategoryType(string categoryName)
    {
        if (m_ItemCategories.ContainsKey(categoryName))
        {
            return m_ItemCategories[categoryName].Category;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns an item categories icon path.
    /// </summary>
    public string GetItemCategoryIconPath(string categoryName)
    {
        if (m_ItemCategories.ContainsKey(categoryName))
        {
            return m_ItemCategories[categoryName].IconPath;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns an item categories greyscale value (used in rewards screen only).
    /// </summary>
    public bool GetItemCategoryGreyscale(string categoryName)
    {
        if (m_ItemCategories.ContainsKey(categoryName))
        {
            return m_ItemCategories[categoryName].IsGreyScale;
        }
        return false;
    }

    /// <summary>
    /// Returns whether an item category is forced to level 1.
    /// </summary>
    public bool GetItemCategoryForceLevel1(string categoryName)
    {
        if (m_ItemCategories.ContainsKey(categoryName))
        {
            return m_ItemCategories[categoryName].ForcedLevel1;
        }
        return false;
    }

    /// <summary>
    /// Temporarily sets all rewards to unlocked status.
    /// </summary>
    public void UnlockAllRewards()
    {
        foreach (var reward in m_Rewards.Values)
        {
            // Unlike Unlock, this goes through TemporaryUnlock and does not pass the true flag.
            reward.TemporaryUnlock();
        }
    }

    /// <summary>
    /// Resets all challenges and locks all rewards.
    /// </summary>
    public void ResetChallenges()
    {
        foreach (var recipe in m_Recipes.Values)
        {
            recipe.ResetChallenges();
        }

        foreach(var reward in m_Rewards.Values)
        {
            reward.Unlock(false);
        }
    }

    /// <summary>
    /// Resets a recipe challange by creating a new order for it.
    /// </summary>
    public void ResetChallange( string recipe )
    {
        // This discards any saved order for the recipe and generates a fresh one.
        CreateNextDynamicOrder(recipe, true);
    }

    //==============================
    // METHODS - PRIVATE
    //==============================

    /// <summary>
    /// Called when a purchase as succeeded, we need to update locked items.
    /// </summary>
    private void OnPurchaseSucceeded(string productName)
    {
        UpdateLockedItemInfo();
    }

    /// <summary>
    /// Loades in the dynamic order XML.
    /// </summary>
    private void LoadDynamicOrders()
    {
        TextAsset ddsXmlFile = Resources.Load(XML_PATH) as TextAsset;
        if (ddsXmlFile == null)
        {
            Debug.LogError("**** DynamicOrderManager, LoadDynamicOrders: The path of the dynamic order XML doesn't exist.");
            // When the file is missing, every collection stays empty and MaxRequests is never set.
            return;
        }

        SecurityParser parser = new SecurityParser();
        parser.LoadXml(ddsXmlFile.text);
        SecurityElement root = parser.ToXml();
        
        // Categories and friends must be loaded before recipes, because recipes look categories up
        // by name and copy the friend list.
        LoadAttributes(root);
        LoadItemCategories(root);
        LoadRewards(root);
        LoadFriends(root);
        LoadRecipes(root);

        // The largest challenge item count plus one is published to SpecialOrder so its layout can
        // fit every order.
        SpecialOrder.MaxRequests = m_MaxSpecialOrderRequests;
    }
    
    /// <summary>
    /// Loads root level attributes.
    /// </summary>
    private void LoadAttributes(SecurityElement root)
    {
        if (root != null && root.Attributes.ContainsKey(DYNAMIC_ORDER_RECIPE_ICON_ATTRIBUTE))
        {
            m_RecipeIconPath = root.Attribute(DYNAMIC_ORDER_RECIPE_ICON_ATTRIBUTE);
        }
    }

    /// <summary>
    /// Loads all item categories.
    /// </summary>
    private void LoadItemCategories(SecurityElement root)
    {
        // GetElementsByTagName searches this element's children for this tag.
        ArrayList itemCategoryParents = root.GetElementsByTagName(ITEM_CATEGORY_TAG);
        if (itemCategoryParents != null)
        {
			foreach (SecurityElement itemCategoryParent in itemCategoryParents)
            {
                if (itemCategoryParent.Attributes != null
                    && itemCategoryParent.Attributes.ContainsKey(ICON_PATH_ATTRIBUTE)
                    && itemCategoryParent.Attributes.ContainsKey(NAME_ATTRIBUTE))
                {
                    string iconPath = itemCategoryParent.Attribute(ICON_PATH_ATTRIBUTE);
                    string name = itemCategoryParent.Attribute(NAME_ATTRIBUTE);
                    bool isUnique = false;
                    string category = string.Empty;
                    bool isIconGreyScale = false;
                    bool forceLevel1 = false;

                    if( itemCategoryParent.Attributes.ContainsKey(ITEM_CATEGORY_UNIQUE_ATTRIBUTE))
                    {
                        // A value that fails to parse leaves the flag false, because TryParse sets
                        // its out value to false on failure.
                        bool.TryParse(itemCategoryParent.Attribute(ITEM_CATEGORY_UNIQUE_ATTRIBUTE), out isUnique);
                    }

                    if (itemCategoryParent.Attributes.ContainsKey(ITEM_CATEGORY_TYPE_TAG))
                    {
                        category = itemCategoryParent.Attribute(ITEM_CATEGORY_TYPE_TAG);
                    }

                    if(itemCategoryParent.Attributes.ContainsKey(GREYSCALE_ATTRIBUTE))
                    {
                        bool.TryParse(itemCategoryParent.Attribute(GREYSCALE_ATTRIBUTE), out isIconGreyScale);
                    }

                    if (itemCategoryParent.Attributes.ContainsKey(FORCE_LEVEL_1_ATTIRBUTE))
                    {
                        bool.TryParse(itemCategoryParent.Attribute(FORCE_LEVEL_1_ATTIRBUTE), out forceLevel1);
                    }

                    List<string> ignoredItems = new List<string>();
                    ArrayList elementIgnore = itemCategoryParent.GetElementsByTagName("Ignore");
                    if (elementIgnore != null)
                    {
                        foreach (SecurityElement element in elementIgnore)
                        {
                            // An Ignore element without a name is silently skipped.
                            if(element.Attributes.ContainsKey(NAME_ATTRIBUTE))
                            {
                                ignoredItems.Add(element.Attribute(NAME_ATTRIBUTE));
                            }
                        }
                    }

                    // A duplicate category name throws ArgumentException from Dictionary.Add and
                    // aborts loading.
                    m_ItemCategories.Add(name, new DynamicOrderItemCategory( iconPath
                                                                           , name
                                                                           , isUnique
                                                                           , category
                                                                           , ignoredItems
                                                                           , isIconGreyScale
                                                                           , forceLevel1));
                }
            }
        }
    }

    /// <summary>
    /// Loads in the reward categories, and rewards.
    /// </summary>
    private void LoadRewards(SecurityElement root)
    {
        SecurityElement rewardsElement = root.SearchForChildByTag(REWARDS_TAG);
        if( rewardsElement != null)
        {
			ArrayList categoryElements = rewardsElement.GetElementsByTagName(REWARDS_CATEGORY_TAG);
            if (categoryElements != null)
            {
				foreach (SecurityElement categoryElement in categoryElements)
                {
                    // Categories without both a name and an icon path are skipped together with
                    // all their rewards.
                    if (categoryElement.HasAttributes(new string[] { NAME_ATTRIBUTE, ICON_PATH_ATTRIBUTE }))
                    {
                        string categoryName = categoryElement.Attribute(NAME_ATTRIBUTE);
                        string iconPath = categoryElement.Attribute(ICON_PATH_ATTRIBUTE);
                        
                        //Get Category Rewards
						ArrayList rewardElements = categoryElement.GetElementsByTagName(REWARD_TAG);
                        if (rewardElements != null)
                        {
							foreach (SecurityElement rewardElement in rewardElements)
                            {
                                if (rewardElement.HasAttributes(new string[] { NAME_ATTRIBUTE }))
                                {
                                    string rewardName = rewardElement.Attribute(NAME_ATTRIBUTE);
                                    DynamicOrderReward reward = new DynamicOrderReward(rewardName, categoryName, iconPath);
                                    // Reward names must be unique across all categories, or Add
                                    // throws.
                                    m_Rewards.Add(rewardName, reward);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads in the potential dynamic orders friends.
    /// </summary>
    private void LoadFriends(SecurityElement root)
    {
        SecurityElement rewardsElement = root.SearchForChildByTag(FRIEND_PARENT_TAG);
        if (rewardsElement != null)
        {
            ArrayList friendElements = rewardsElement.GetElementsByTagName(FRIEND_TAG);
            if (friendElements != null)
            {
                foreach (SecurityElement friendElement in friendElements)
                {
                    if (friendElement.HasAttributes(new string[] { NAME_ATTRIBUTE }))
                    {
                        string friend = friendElement.Attribute(NAME_ATTRIBUTE);
                        m_Friends.Add(friend);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads all recipes.
    /// </summary>
    private void LoadRecipes(SecurityElement root)
    {
        ArrayList recipeParents = root.GetElementsByTagName(RECIPE_TAG);
        if (recipeParents != null)
        {
			foreach (SecurityElement recipeParent in recipeParents)
            {
                if (recipeParent.Attributes != null
                    && recipeParent.Attributes.ContainsKey(NAME_ATTRIBUTE))
                {
                    DynamicOrderRecipe newDynamicOrderRecipe = new DynamicOrderRecipe();
                    LoadRecipeItems(recipeParent, ref newDynamicOrderRecipe);
                    LoadRecipeChallenges(recipeParent, ref newDynamicOrderRecipe);
                    // Every recipe gets the same global friend list, so friends must be loaded
                    // first.
                    foreach (var friend in m_Friends)
                    {
                        newDynamicOrderRecipe.AddFriend(friend);
                    }
                    // This is keyed by the name set in LoadRecipeItems, and a duplicate recipe
                    // name throws.
                    m_Recipes.Add(newDynamicOrderRecipe.Name, newDynamicOrderRecipe);
                }
            }
        }
    }

    /// <summary>
    /// Loads items from XML into the recipe.
    /// </summary>
    private void LoadRecipeItems(SecurityElement recipeElement, ref DynamicOrderRecipe recipe)
    {
        //Set the recipe's name
        recipe.Name = recipeElement.Attribute(NAME_ATTRIBUTE);

        //Get Items
        SecurityElement itemParent = recipeElement.SearchForChildByTag(ITEM_PARENT_TAG);

        //All Item Categories should already been loaded, find them by name
		ArrayList itemCategoryElements = itemParent.GetElementsByTagName(ITEM_CATEGORY_TAG);
        // A recipe with no Items child leaves itemParent null, which throws before this check.
        if (itemCategoryElements != null)
        {
			foreach (SecurityElement itemCategoryElement in itemCategoryElements)
            {
                if( itemCategoryElement.Attributes != null
                    && itemCategoryElement.Attributes.ContainsKey(NAME_ATTRIBUTE))
                {
                    string itemCategoryName = itemCategoryElement.Attribute(NAME_ATTRIBUTE);
                    if (m_ItemCategories.ContainsKey(itemCategoryName))
                    {
                        recipe.AddCategory(m_ItemCategories[itemCategoryName]);
                    }
                    else
                    {
                        Debug.LogError("**** DynamicOrderManager, LoadDynamicOrders: ItemCategory " + itemCategoryName + " not defined.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads challenges from XML into the recipe.
    /// </summary>
    private void LoadRecipeChallenges(SecurityElement recipeElement, ref DynamicOrderRecipe recipe)
    {
        //Get challanges
        SecurityElement challengeParent = recipeElement.SearchForChildByTag(CHALLENGE_PARENT_TAG);
		// As with Items, a missing Challenges element throws here.
		ArrayList challangeElements = challengeParent.GetElementsByTagName(CHALLENGE_TAG);
        if (challangeElements != null)
        {
			foreach (SecurityElement challengeElement in challangeElements)
            {
                if (challengeElement.Attributes != null)
                {
                    int level = 1;
                    int items = 1;
                    int lockedItems = 0;
                    string friend = string.Empty;
                    string reward = string.Empty;
                    
                    if (challengeElement.Attributes.ContainsKey(CHALLENGE_LEVEL_ATTRIBUTE))
                    {
                        // int.Parse throws on non-numeric values, which stops loading all the
                        // remaining recipes.
                        level = int.Parse(challengeElement.Attribute(CHALLENGE_LEVEL_ATTRIBUTE));
                    }
                    if (challengeElement.Attributes.ContainsKey(CHALLENGE_ITEMS_ATTRIBUTE))
                    {
                        items = int.Parse(challengeElement.Attribute(CHALLENGE_ITEMS_ATTRIBUTE));
                    }
                    if (challengeElement.Attributes.ContainsKey(CHALLENGE_LOCKED_ITEMS_ATTRIBUTE))
                    {
                        lockedItems = int.Parse(challengeElement.Attribute(CHALLENGE_LOCKED_ITEMS_ATTRIBUTE));
                    }
                    if (challengeElement.Attributes.ContainsKey(FRIEND_ATTRIBUTE))
                    {
                        friend = challengeElement.Attribute(FRIEND_ATTRIBUTE);
                    }
                    if (challengeElement.Attributes.ContainsKey(CHALLENGE_REWARD_ATTRIBUTE))
                    {
                        reward = challengeElement.Attribute(CHALLENGE_REWARD_ATTRIBUTE);
                    }
                    // One extra slot is reserved beyond the item count, so a challenge with 3
                    // items needs 4 request positions.
                    int itemCount = items + 1;
                    m_MaxSpecialOrderRequests = itemCount > m_MaxSpecialOrderRequests ? itemCount : m_MaxSpecialOrderRequests;

                    recipe.AddChallenge(level, items, lockedItems, friend, reward);
                }
            }
        }
    }

    /// <summary>
    /// Save the current state of an order, if we need to display it again after a restart.
    /// </summary>
    private void SaveOrder(SpecialOrder order)
    {
        // Keys are prefixed with the upper-cased recipe, so a "Burger" order saves to
        // "BURGER_DATA" with keys like "BURGER_ORDER_NAME".
        string prefix = order.Recipe.ToUpper() + "_";
        Hashtable orders = new Hashtable();

        orders.Add(prefix + ORDER_NAME_SAVE_KEY, order.OrderName);
        orders.Add(prefix + ORDER_RECIPE_SAVE_KEY, order.Recipe);
        // ORDER_REWARD_KEY shares this string, but only the request count uses it here.
        orders.Add(prefix + ORDER_REQUEST_COUNT_SAVE_KEY, order.Requests.Count);
        orders.Add(prefix + ORDER_REQUEST_FRIEND_KEY, order.Friend);
        orders.Add(prefix + ORDER_REQUEST_REWARD_KEY, order.RewardName);
                
        for (int i = 0; i < order.Requests.Count; i++)
        {
            orders.Add(prefix + string.Format(ORDER_REQUEST_TYPE_SAVE_KEY, i.ToString()), order.Requests[i].RequestType);
            orders.Add(prefix + string.Format(ORDER_REQUEST_VALUE_SAVE_KEY, i.ToString()), order.Requests[i].RequestValue);
            orders.Add(prefix + string.Format(ORDER_REQUEST_ICON_PATH_SAVE_KEY, i.ToString()), order.Requests[i].IconPath);
        }
        // The whole order is stored as one JSON string under a single key per recipe, so each save
        // overwrites the last.
        SaveManager.Instance.Save(prefix+DATA, MiniJSON.jsonEncode(orders));
    }

    /// <summary>
    /// Creates the next dynamic order based on the given type.
    /// </summary>
    private void CreateNextDynamicOrder(string recipe, bool needNewRecipe = false)
    {	
        //See if we have a saved order to load.
        SpecialOrder newOrder = LoadSavedOrder(recipe);

        // The old order is removed before regenerating so that the manager does not hold two
        // orders for one recipe.
        if( needNewRecipe)
        {
            SpecialOrderManager.Instance.RemoveSpecialOrder(newOrder);
        }

        if (newOrder == null || needNewRecipe)
        {
            newOrder = m_Recipes[recipe].GenerateSpecialOrder();
            // It is saved right after generating so a restart restores this exact order.
            SaveOrder(newOrder);
        }

        SpecialOrderManager.Instance.AddSpecialOrder(newOrder);
    }

    /// <summary>
    /// Loads in a saved order if it exists, otherwise returns null.
    /// </summary>
    private SpecialOrder LoadSavedOrder(string recipe)
    {
        // The prefix must match SaveOrder, which uses order.Recipe; both are expected to be the
        // recipe name.
        string prefix = m_Recipes[recipe].Name.ToUpper()+ "_";
        string data = SaveManager.Instance.Load(prefix+DATA);
        Hashtable orders = MiniJSON.jsonDecode(data) as Hashtable;

        string orderName = string.Empty;
        string recipeName = string.Empty;
        int requestCount = 0;
        // Any required key that is missing means no usable save, so the caller generates a fresh
        // order.
        if( orders != null
                && orders.Contains(prefix + ORDER_NAME_SAVE_KEY)
                && orders.Contains(prefix + ORDER_RECIPE_SAVE_KEY)
                && orders.Contains(prefix + ORDER_REQUEST_COUNT_SAVE_KEY))
        {
            orderName = orders[prefix + ORDER_NAME_SAVE_KEY].ToString();
            recipeName = orders[prefix + ORDER_RECIPE_SAVE_KEY].ToString();
            // MiniJSON decodes numbers as doubles, so the value is reparsed through its string
            // form.
            requestCount = int.Parse(orders[prefix + ORDER_REQUEST_COUNT_SAVE_KEY].ToString());
        }
        else
        {
            return null;
        }
        

        string friend = string.Empty;
        string reward = string.Empty;

        if (orders.Contains(prefix + ORDER_REQUEST_FRIEND_KEY))
        {
            friend = orders[prefix + ORDER_REQUEST_FRIEND_KEY].ToString();
        }

        if (orders.Contains(prefix + ORDER_REQUEST_REWARD_KEY))
        {
            reward = orders[prefix + ORDER_REQUEST_REWARD_KEY].ToString();
        }

        SpecialOrder newOrder = new SpecialOrder(orderName, recipeName, friend, false, new List<string>(), reward, 0);

        for (int i = 0; i < requestCount; i++)
        {
            // These indexed keys are assumed to exist for every request up to the count; a missing
            // key gives a null lookup and ToString throws.
            string requestType = orders[prefix + string.Format(ORDER_REQUEST_TYPE_SAVE_KEY, i.ToString())].ToString();
            string requestValue = orders[prefix + string.Format(ORDER_REQUEST_VALUE_SAVE_KEY, i.ToString())].ToString();
            string iconPath = orders[prefix + string.Format(ORDER_REQUEST_ICON_PATH_SAVE_KEY, i.ToString())].ToString();

            SpecialOrderRequest newRequest = new SpecialOrderRequest(   requestType
                                                                     , requestValue
                                                                     , iconPath );
            newOrder.AddRequest(newRequest);              
        }
        return newOrder;
    }

	/// <summary>
    /// Test method that generates a special order for a recipe.
    /// </summary>
    public SpecialOrder TestSpecialOrder( string recipe )
    {
        return m_Recipes[recipe].GenerateSpecialOrder();
    }
}
