/*
 * Collects the game's shared settings as constants and static fields. These cover service
 * identifiers, resource prefab paths, store and flow action keys, music names, save keys, recipe
 * names, per-step timing tables, layout offsets and a named color palette table. Const members are
 * copied into each call site at compile time. Static readonly and plain static fields are set when
 * the class's static initializer runs, which is also when the persistent-data directory paths are
 * computed. One timing entry reuses another constant, so editing a value can change more than one
 * behavior.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

public class GameConstants
{
    /// <summary>
    /// Being const, this value is baked into every referencing call site at compile time.
    /// </summary>
    public const string DATA_SERVER_CLIENT_APP_NAME = "NorleRiaLunchBox1.2";

    public const string FACEBOOK_PUBLISH_ID = "YOUR_FACEBOOK_APP_ID";

    // Flurry analytics key
    public const string FLURRY_KEY = "YOUR_FLURRY_KEY";

    /// <summary>
    /// Prefab paths in this group are relative, slash-separated asset paths with no file extension.
    /// </summary>
    public const string PARSE_PREFAB_PATH = "Prefabs/Parse/ParseProdInitializerObject";
    public const string MORE_APPS_TOP_LEFT_BUTTON_PREFAB_PATH = "Prefabs/MoreApps/MoreAppsButtonTopLeft";
    public const string MORE_APPS_BOTTOM_LEFT_BUTTON_PREFAB_PATH = "Prefabs/MoreApps/MoreAppsButtonBottomLeft";

    // Chartboost constants.
    public const bool CHARTBOOST_SHOW_INTERSTITIALS = true;
    public const string CHARTBOOST_LAUNCH = "EMPJ_Launch";
    public const string CHARTBOOST_MAINMENU = "EMPJ_MainMenu";

    // Store constants
    public const string STORE_FROM_KEY = "StoreLocation";
    /// <summary>
    /// Consumers compare these as plain strings, so referencing the constants rather than retyping
    /// literals keeps sender and receiver spelled alike.
    /// </summary>
    public const string STORE_POPUP_FROM_ACTION = "INFO_POPUP";
    public const string GO_TO_STORE_ACTION = "GO_TO_STORE";
    public const string GO_TO_INFO_STORE = "GO_TO_INFO_STORE";
    public const string STORE_PRODUCT_KEY = "Product";
    public const string STORE_SHOW_PRICES = "Store_ShowPrices";
    public const string STORE_SHOW_PRICE_COUNTRIES = "Store_ShowPriceCountries";
    public const string UNLOCK_ALL = "UnlockAll";
    public const string ALL_KITCHEN_TOOLS = "UnlockAllKitchenTools";
    public const string STORE_PRODUCTS_XML_URL = "";

    //Age gate constants
    public const bool STORE_AGE_GATE_ENABLED = true;
    public const string FLOW_ACTION_GO_TO_AGE_GATE_POPUP = "GO_TO_AGE_GATE";
    public const string PURCHASE_SUCCESS_SFX_PATH = "GeneralFeedback/SELNEREN_STORE_SFX_PurchaseSuccess";

    /// <summary>
    /// Use this if using multiple IAP Keys.
    /// NOTE: The keys that are the same products on Google Play and iOS and the name of
    /// said prduct are the same on Unity's Monetization system.
    /// </summary>
    public static readonly List<PackDefinitionData> RECIPE_PACKS = new List<PackDefinitionData>()
    {
        PackDefinitionData.NorleRiaClubSandwich,
        PackDefinitionData.NorleRiaCupcakes,
        PackDefinitionData.ScrumptiousSoup,
        PackDefinitionData.YogurtFruitKebabs,
    };

    //
    // NOTE: IF YOU REGENERATE YOUR KEY PAIR YOU MUST UPDATE 'STORE_KEY' BELOW TO MATCH
    // NOTE: IF YOU REGENERATE YOUR KEY PAIR GO THROUGH AND UPDATE EACH CLIENT TO USE THE NEW KEY PAIR
    //
    public const string STORE_KEY = "YOUR_STORE_PUBLIC_KEY";

    public const string APPSTORE_APP_ID = "YOUR_APPSTORE_APP_ID";

    public const string PRIVACY_POLICY_URL = "http://www.studio.example/?p=privacy&hide_topbar=yes";

    /// <summary>
    /// Menu and in-game music names differ only in their middle segment.
    /// </summary>
    public const string MENU_BACKGROUND_MUSIC = "Music_MM_Music";
    public const string IN_GAME_BACKGROUND_MUSIC = "Music_IG_Music";

    /// <summary>
    /// This key contains a space, which must be kept when matching it.
    /// </summary>
    public const string FULL_CYCLE_KEY = "FULL CYCLE";
    public const string FROM_LAUNCH = "LAUNCH_ACTIVATED";
    public const string EATING_KEY = "Eat";

    // for photos
    public const int THUMBNAIL_PHOTO_HEIGHT = 256;
    public const string PHOTO_CAMERA_PREFAB_PATH = "Prefabs/Cameras/InGamePhotoCamera";

    // if recipe was completed
    public const string RECIPE_COMPLETED = "RecipeCompleted";

    // Stickers
    public const float STICKER_MASK_ALPHA = 0.2f;

    // UI generic tweening
    public const float UI_PANEL_ANIMATION_DURATION = 0.25f;

    // ------------------------
    // Day 2 - Extras
    // ------------------------

    // Saving soup

    // keys determined by reward prefab name
    public const string LAST_REWARD_GAINED_CATEGORY = "LastRewardCategory";
    /// <summary>
    /// Together with the category key above, these record the last reward's item id and whether it
    /// was completed.
    /// </summary>
    public const string LAST_REWARD_GAINED_ITEM_ID = "LastRewardId";
    public const string LAST_REWARD_COMPLETED = "LastRewardCompleted";

    /// <summary>
    /// Keys for the saved soup color and thermos choice.
    /// </summary>
    public const string SOUP_SAVED_COLOR_KEY = "SoupSavedColor";
    public const string SOUP_SAVED_THERMOS_KEY = "SoupSavedThermos";

    public const string NEXT_SCENE = "NEXT_SCENE";

    // Different types of food recipe names.
    public const string SANDWICH_RECIPE_NAME = "Sandwich";
    public const string CUPCAKE_RECIPE_NAME = "Cupcake";
    public const string SOUP_RECIPE_NAME = "Soup";
    /// <summary>
    /// The kebab recipe name is plural, while its trial key below uses the singular, so neither
    /// string can be derived from the other.
    /// </summary>
    public const string KEBAB_RECIPE_NAME = "Kebabs";

    // ------------------
    // Time to show Result
    // ------------------

    public const string OK_START = "OkStart";
    /// <summary>
    /// Used as inner keys of STEP_DEFAULT_VALUES, along with the two rate keys below.
    /// </summary>
    public const string FAIL_START = "FailStart";

    public const string BASIC_RATE_PER_SECOND = "BasicRatePerSecond";
    public const string IMPROVED_RATE_PER_SECOND = "ImprovedRatePerSecond";
    /// <summary>
    /// Maps a step name to a nested Hashtable of four float values, keyed by the constants above.
    /// The values are boxed, so readers must unbox them with (float). An unknown step name gives
    /// null from the outer indexer instead of throwing. In both steps the OK start is below the
    /// fail start, and the basic rate is below the improved rate. Oven's basic rate reuses
    /// UI_PANEL_ANIMATION_DURATION (0.25), so changing the UI tween length also changes it.
    /// </summary>
    public static readonly Hashtable STEP_DEFAULT_VALUES = new Hashtable()
    {
        {
            "Oven",
            new Hashtable()
            {
                { OK_START, 0.6f },
                { FAIL_START, 0.85f },
                { BASIC_RATE_PER_SECOND, UI_PANEL_ANIMATION_DURATION },
                { IMPROVED_RATE_PER_SECOND, 0.45f }
            }
        },
        {
            "Freezer",
            new Hashtable()
            {
                { OK_START, 0.52f },
                { FAIL_START, 0.72f },
                { BASIC_RATE_PER_SECOND, 0.1f },
                { IMPROVED_RATE_PER_SECOND, 0.18f }
            }
        }
    };


    // Localized key for attachment name 
    public const string LOCALIZED_KEY_ATTACHMENT_NAME = "EMAIL_ATTACHMENT_NAME";

    // Reward and gallery keys
    public const string RECIPE = "Recipe";
    /// <summary>
    /// Keys for passing reward and gallery results between screens.
    /// </summary>
    public const string SHOW_RESULT = "SHOW_REWARD_RESULT";
    public const string EMPTY_REWARD_NAME = "EmptyName";
    public const string EMPTY_REWARD_CATEGORY = "EmptyCategory";
    public const string GALLERY_TEXTURE_INDEX = "GALLERY_TEXTURE_INDEX";
    public const string GO_TO_GALLERY_POLAROID = "GO_TO_GALLERY_POLAROID";


    /// <summary>
    /// 1024 by 768 is a 4:3 ratio, stored as floats in a Vector2.
    /// </summary>
    public static readonly Vector2 SCREENSHOT_ASPECT = new Vector2(1024, 768);

    // Recipe related keys.
    public static string RECIPE_TRIAL_KEY = "RecipeTrialCount";
    /// <summary>
    /// Each per-recipe key repeats the base RECIPE_TRIAL_KEY text plus a recipe suffix. They are
    /// written out in full, so renaming the base does not change them. These fields are static but
    /// neither const nor readonly, so their values can be reassigned at run time.
    /// </summary>
    public static string SANDWICH_TRIAL_KEY = "RecipeTrialCountSandwich";
    public static string KEBAB_TRIAL_KEY = "RecipeTrialCountKebab";
    public static string SOUP_TRIAL_KEY = "RecipeTrialCountSoup";
    public static string CUPCAKE_TRIAL_KEY = "RecipeTrialCountCupcake";
    public static string FOOD_KEY = "FoodKey";

    // Cupcake eating
    public const float CUPCAKE_TIME_TO_ZOOM = 1.0f;
    /// <summary>
    /// The zoomed size below doubles x and y (0.6 to 1.2), while z stays 1.
    /// </summary>
    public static readonly Vector3 CUPCAKE_SIZE_ORIGINAL = new Vector3(0.6f, 0.6f, 1f);
    public static readonly Vector3 CUPCAKE_SIZE_ZOOMED_IN = new Vector3(1.2f, 1.2f, 1f);
    public static readonly Vector3 CUPCAKE_POSITION_OFFSET = new Vector3(20, -260, 0);

    /// <summary>
    /// Path.Combine joins Application.persistentDataPath and a subfolder with the platform's
    /// separator, once during static initialization. Nothing here creates the folder.
    /// </summary>
    public static readonly string DIRECTORY_OF_FOOD_EATING_IMAGES = Path.Combine(Application.persistentDataPath, "Eating");
    public static readonly string DIRECTORY_OF_FOOD_GALLERY_IMAGES = Path.Combine(Application.persistentDataPath, "Gallery");

    //
    // POSITIONING OFFSETS
    //
    /// <summary>
    /// The amount to offset an item in the lunchbox relative to the center of the lunchbox.
    /// </summary>
    public static Dictionary<string, Vector3> m_LunchBoxCenterOffsets = new Dictionary<string, Vector3>()
    {
        { "Lunchbox1", new Vector3(0, 50, 0) },
        { "Lunchbox2", new Vector3(0, 0, 0) },
        { "Lunchbox3", new Vector3(0, 0, 0) },
        { "Lunchbox4", new Vector3(0, 0, 0) },
        { "Lunchbox5", new Vector3(0, 50, 0) },
        { "Lunchbox6", new Vector3(0, 0, 0) },
    };

    /// <summary>
    /// How many recipes have been completed
    /// </summary>
    public static int RECIPES_COMPLETED_THIS_SESSION = 0;

    /// <summary>
    /// Four gift names, indices 0 to 3. Readonly fixes only the array reference, so its elements
    /// can still be replaced.
    /// </summary>
    public static readonly string[] GIFT_BOX_NAME = new string[] { "LunchBoxGift", "PaintBucketGift", "PatternGift", "StickerGift" };
  
    /// <summary>
    /// Maps a color name to a ColorPalette built from three Colors and a flag. Every entry shares
    /// the same first and third Color and passes true, so only the middle Color varies. Reading an
    /// unknown name through the indexer throws KeyNotFoundException, while TryGetValue returns
    /// false.
    /// </summary>
    public static readonly Dictionary<string, ColorPalette> GAME_COLORS = new Dictionary<string, ColorPalette>()
    {
        { "White",      new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Black",      new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(10.0f, 9.0f, 5.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Red",        new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(229.0f, 24.0f, 55.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Blue",       new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(0.0f, 121.0f, 194.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Orange",     new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(248.0f, 152.0f, 29.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Yellow",     new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(255.0f, 224.0f, 27.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Green",      new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(81.0f, 185.0f, 72.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "OliveGreen", new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(193.0f, 215.0f, 45.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Teal",       new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(25.0f, 188.0f, 185.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "LightPink",  new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(248.0f, 185.0f, 212.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "SalmonPink", new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(239.0f, 128.0f, 179.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Pink",       new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(236.0f, 81.0f, 157.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Purple",     new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(125.0f, 65.0f, 153.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "LightPurple",new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(178.0f, 150.0f, 190.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "HotPink",    new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(239.0f, 128.0f, 179.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Silver",     new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(162.0f, 183.0f, 207.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Gold",       new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(249.0f, 215.0f, 149.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) },
        { "Heart",      new ColorPalette(new Color(255.0f, 255.0f, 255.0f, 255.0f), new Color(236.0f, 81.0f, 157.0f, 255.0f), new Color(0.0f, 0.0f, 0.0f, 255.0f), true) }
    };
}
