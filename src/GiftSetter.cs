/*
 * Shows a coloured gift box for a recipe and builds reward visuals for achievements. On wake, a
 * free or unlocked recipe's configuration table picks its first reward not yet achieved, and that
 * reward's 1-based number selects the box's colour set. UpdateReward turns an achievement into a
 * visual. Shape, background and sticker rewards become a sprite on the given transform. Drawings
 * are taken from a freshly instantiated drawing tray and shrunk to fit a fixed cell.
 */
using UnityEngine;
using System.Collections;

public class GiftSetter : MonoBehaviour 
{
    private const string            PREFIX_PATH             = "Prefabs/Cafeteria/";
    private const string            ANCHOR_PATH             = "GiftAnchor";
    public const string             GIFTBOX_PATH            = "GiftBoxCard";
    protected const string          DRAWING_ITEM_TRAY_LOCATION  = "Prefabs/GameScene/Reward/Drawing"; 
    protected const string          SPRITE_DATA_PATH_PREFIX = "SpriteCollections/Tray/CustomizationIcons/";
    private const string            NORMAL_SHADER           = "LandanoSprite/UnlitBlendColor";
    private const string            REWARD_PULLSE_KEY       = "_PulseReward";
    private const string            REWARD_KEY              = "Reward{0}";

    /// <summary>
    /// Largest world-space width and height a drawing may take before LoadBucket shrinks it; see
    /// GetNewScale.
    /// </summary>
    private static readonly Vector2 MAX_SIZE                = new Vector2(46.0f,46.0f);
    /// <summary>
    /// Uniform scale that LoadAsset gives reward sprites when rescaling is requested, in place of
    /// the unit scale it sets first.
    /// </summary>
    private static readonly Vector3 GENERAL_SCALE           = new Vector3(0.17f,0.17f,0.17f);
    /// <summary>
    /// Colour sets keyed by GIFTBOX_PATH plus a reward number from 1 to 10, matching the key
    /// UpdateGiftBox builds. Each set maps Bow, Box and Lines to an opaque colour made from 0 to
    /// 255 components.
    /// </summary>
    public static readonly Hashtable GIFT_BOX_COLORS        = new Hashtable() 
    {
        {"GiftBoxCard1", new Hashtable() {
            {"Bow",GiftBoxColor(229.0f, 25.0f, 55.0f)},
            {"Box",GiftBoxColor(248.0f, 185.0f, 212.0f)},
            {"Lines",GiftBoxColor(178.0f, 8.0f, 56.0f)}
        }},
        //card 2 purple
        {"GiftBoxCard2", new Hashtable() {
            {"Bow",GiftBoxColor(177.0f, 150.0f, 198.0f)},
            {"Box",GiftBoxColor(224.0f, 215.0f, 234.0f)},
            {"Lines",GiftBoxColor(121.0f, 40.0f, 140.0f)}
        }},
        // card 3- pink lemonade
        {"GiftBoxCard3", new Hashtable() {
            {"Bow",GiftBoxColor(242,152,192)},
            {"Box",GiftBoxColor(249,199,221)},
            {"Lines",GiftBoxColor(236,81,157)}
        }},
        // card 4- orange_juice
        {"GiftBoxCard4", new Hashtable() {
            {"Bow",GiftBoxColor(255f, 222.0f, 0.0f)},
            {"Box",GiftBoxColor(250f, 170.0f, 75.0f)},
            {"Lines",GiftBoxColor(244,121,32)}

        }},

        //card 5- cookies_and_milk
        {"GiftBoxCard5", new Hashtable() {
            {"Bow",GiftBoxColor(181, 225, 225)},
            {"Box",GiftBoxColor(216, 239, 240)},
            {"Lines",GiftBoxColor(25, 188, 185)}

        }},
        //card 6- Granola_Jelly_Roll
        {"GiftBoxCard6",new Hashtable()
        {
            {"Bow",GiftBoxColor(0F,169F,80F)},
            {"Box",GiftBoxColor(193F,215F,46F)},
            {"Lines",GiftBoxColor(0F,112F,60F)}
        }},
        //card 7 - Apple_Yogurt_Parfait
        {"GiftBoxCard7",new Hashtable(){
            {"Bow",GiftBoxColor(0F,164F,228F)},
            {"Box",GiftBoxColor(141F,216F,248F)},
            {"Lines",GiftBoxColor(0F,121F,194F)}
        }},
        //card 8 - Apple_Face_Pancakes
        {"GiftBoxCard8",new Hashtable(){
            {"Bow",GiftBoxColor(193F,215F,46F)},
            {"Box",GiftBoxColor(255,247,151)},
            {"Lines",GiftBoxColor(80,185,72)},
        }},
        //card 9- "GiftBoxCard9"
        {"GiftBoxCard9", new Hashtable() {
            {"Bow",GiftBoxColor(229.0f, 25.0f, 55.0f)},
            {"Box",GiftBoxColor(248.0f, 185.0f, 212.0f)},
            {"Lines",GiftBoxColor(178.0f, 8.0f, 56.0f)}
        }},
        //card 10- purple
        {"GiftBoxCard10", new Hashtable() {
            {"Bow",GiftBoxColor(177.0f, 150.0f, 198.0f)},
            {"Box",GiftBoxColor(224.0f, 215.0f, 234.0f)},
            {"Lines",GiftBoxColor(121.0f, 40.0f, 140.0f)}
        }},
    };

    public static string            m_ColorShader           = "Landano Studios/GiftBoxColouring";

    [SerializeField]
    private string                   m_FoodName             = string.Empty;
    [SerializeField]
    private Vector3                  m_GiftboxScale         = Vector3.one;
    [SerializeField]
    private GameObject               m_GiftBoxAnchor        = null;             
    private Hashtable                m_Hashtable            = null;

    /// <summary>
    /// Only recipes whose pack is free or already unlocked get a gift box; otherwise the anchor
    /// stays empty.
    /// </summary>
    protected void Awake()
    {
        if (GenericFunctions.IsPackFree(GenericFunctions.MapRecipeNameToProductId(m_FoodName)) || NorleRiaLockableItem.IsPackUnlocked(GenericFunctions.MapRecipeNameToProductId(m_FoodName)))
        {
            SetGiftboxMainMenu();
        }
    }

    /// <summary>
    /// Called either from the reward sytem or using SetGiftBox when a slot is empty (have to call every time to check for all achieved, choose a new graphic) 
    /// </summary>
    public static GameObject UpdateReward(Transform child, string achievementName, bool rescale = true)
    {
        string category = RewardManager.GetCategory(achievementName);

        switch(category)
        {
            case "SHAPES":
            case "BACKGROUND":
            case "STICKERS":
                return LoadAsset(child, achievementName, rescale);            
            case "DRAWING":
                // For drawings, child's GameObject acts as the anchor and is destroyed when a
                // matching item is found, so the returned object is the one that remains. Any
                // other category returns null with nothing built.
                return LoadBucket(achievementName, child.gameObject, rescale);
        } 
        return null;
    }

    public static void ApplyColor(LandanoSprite sprite, Color color)
    {
        if (sprite != null)
            sprite.color = color;
    }

    private void SetGiftboxMainMenu()
    {
        m_Hashtable = ConfigurationManager.Instance.GetObjectValue(m_FoodName, null) as Hashtable;

        // Keys are probed from Reward1 up to RewardN, where N is the table's entry count. Example:
        // if Reward1 is complete and Reward2 is not, UpdateGiftBox(2) runs and uses the
        // GiftBoxCard2 colours. If every reward is complete, no box is created.
        for(int i = 0; i < m_Hashtable.Count; i++)
        {
            string rewardKey = string.Format(REWARD_KEY,i + 1);

            if (m_Hashtable.ContainsKey(rewardKey))
            {            
                if (!RewardManager.IsAchievementComplete(m_Hashtable[rewardKey].ToString()))
                {                
                    UpdateGiftBox(i + 1);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Instantiates a whole drawing tray only to take one item from it. The tray is destroyed
    /// before returning whether or not an item matched.
    /// </summary>
    private static GameObject LoadBucket(string achievementName,GameObject anchor, bool rescale)
    {
        GameObject prefab = (GameObject)Resources.Load(DRAWING_ITEM_TRAY_LOCATION);

        if (prefab != null)
        {
            // Get drawing tray and get reward reference
            GameObject drawingTrayObj = (GameObject)Object.Instantiate(prefab);
            LockedScrollData drawingTray = drawingTrayObj.GetComponent<LockedScrollData>();

            if (drawingTray != null)
            {
                ScrollDataItem drawingItem = null;
                Achievement.sReward reward = RewardManager.GetReward(achievementName);

                foreach (var component in drawingTray.m_ComponentList)
                {
                    // Items are matched by m_ItemId against the reward's name, not the achievement
                    // name, and the first match wins.
                    if (component.m_ItemId.Equals(reward.m_RewardName))
                    {
                        drawingItem = component;
                        break;
                    }
                }

                if (drawingItem != null)
                {
                    // parent is gift anchor
                    drawingItem.transform.parent = anchor.transform.parent;

                    // Scale is computed after reparenting, from world-space renderer bounds. It
                    // shrinks the drawing uniformly to fit MAX_SIZE but never enlarges it.
                    if (rescale)
                        drawingItem.transform.localScale = GetNewScale(GetRendererSize(drawingItem.gameObject),MAX_SIZE);                    

                    drawingItem.transform.position = anchor.transform.position;
                    
                    
                    drawingItem.m_ToBeDisplayed.SetActive(true);

                    foreach( Transform t in drawingItem.m_ToBeDisplayed.transform)
                        t.gameObject.layer = 0 << LayerMask.NameToLayer("Default");
                    // The anchor is destroyed only once a replacement exists. With no match it
                    // stays and null is returned.
                    Object.Destroy(anchor);
                    
                }


                // remove drawingTray after.
                Destroy(drawingTray.gameObject);

                // Moving the item out of the tray earlier is what lets it survive the tray's
                // destruction, which also destroys the tray's children.
                return drawingItem != null ? drawingItem.gameObject : null;
            }
        }

        return null;
    }

    /// <summary>
    /// Turns child into the reward sprite in place, reusing any LandanoSprite already on it, and
    /// returns child's GameObject. Unlike UpdateReward, rescale defaults to false here.
    /// </summary>
    private static GameObject LoadAsset(Transform child, string achievementName, bool rescale = false)
    {
        //create a new game object as a child
        LandanoSprite sprite      = child.gameObject.GetComponent<LandanoSprite>();
        if (sprite == null)
        {
            sprite              = child.gameObject.AddComponent<LandanoSprite>();
        }
        //get achievement name
        Achievement.sReward reward = RewardManager.GetReward(achievementName);

        //switch atlas
        LandanoSpriteAtlasData atlas = Resources.Load(SPRITE_DATA_PATH_PREFIX+reward.m_IconPath, typeof(LandanoSpriteAtlasData)) as LandanoSpriteAtlasData;

        //set atlas
        sprite.SwitchCollectionAndSprite(atlas, reward.m_RewardName);
        // After the atlas switch, the shader is replaced and alpha is forced to 1, while red,
        // green and blue keep their current values.
        Shader shader           = Shader.Find(NORMAL_SHADER);
        sprite.renderer.material.shader = shader;
        
        Color initCol           = sprite.renderer.material.color;
        sprite.renderer.material.color = new Color(initCol.r, initCol.g, initCol.b,1.0f);

        //shower demo functionality
        sprite.gameObject.transform.localScale = Vector3.one;

        // Scale is first reset to one, so a reused child never keeps an earlier scale.
        if (rescale) 
        {
            sprite.gameObject.transform.localScale = GENERAL_SCALE;
        }

        return child.gameObject;
    }

    /// <summary>
    /// Builds the gift box for a 1-based reward number. The prefab is parented under
    /// m_GiftBoxAnchor, centred at its origin with m_GiftboxScale, and its bow, box and both lines
    /// are tinted. Example: index 3 reads GiftBoxCard3.
    /// </summary>
    private void UpdateGiftBox(int index)
    {
        // do not change name AT ALL. It gets the prefab from Resouces folder.
        GameObject prefab               = (GameObject)Resources.Load(PREFIX_PATH + GIFTBOX_PATH);
        GameObject instantiatedPrefab   = (GameObject)Object.Instantiate(prefab);
        instantiatedPrefab.transform.parent = m_GiftBoxAnchor.transform;
        // Local position and scale are set after parenting because assigning transform.parent
        // keeps the world position.
        instantiatedPrefab.transform.localPosition = Vector3.zero;
        instantiatedPrefab.transform.localScale = m_GiftboxScale;

        HKGiftBox grftboxScript = instantiatedPrefab.GetComponent<HKGiftBox>();
        Hashtable giftBoxCustomization = GIFT_BOX_COLORS[GIFTBOX_PATH + index] as Hashtable;

        ApplyColor(grftboxScript.m_BowAnchor.GetComponent<LandanoSprite>(),   (Color)giftBoxCustomization["Bow"]);
        ApplyColor(grftboxScript.m_BoxAnchor.GetComponent<LandanoSprite>(),   (Color)giftBoxCustomization["Box"]);
        ApplyColor(grftboxScript.m_Line1.GetComponent<LandanoSprite>(),       (Color)giftBoxCustomization["Lines"]);
        ApplyColor(grftboxScript.m_Line2.GetComponent<LandanoSprite>(),       (Color)giftBoxCustomization["Lines"]);
    }

    /// <summary>
    /// Converts 0 to 255 channel values to the 0 to 1 range with full alpha: 255 becomes 1.0 and 51
    /// becomes 0.2.
    /// </summary>
    private static Color GiftBoxColor(float red, float green, float blue)
    {
        return new Color(red / 255.0f,green / 255.0f,blue / 255.0f);
    }

    /// <summary>
    /// Returns the width and height of the union of the world-space bounds of every renderer under
    /// obj, inactive ones included. Each renderer is detached while it is read and then put back
    /// under the same parent.
    /// </summary>
    private static Vector2 GetRendererSize(GameObject obj)
    {
        // Starting from opposite extremes lets the first renderer set both corners. With no
        // renderers the size comes out negative, which GetNewScale treats as fitting.
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);

        foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
        {
            Transform aux = r.transform.parent;
            r.transform.parent = null;
            if (r.bounds.min.x < min.x)
                min.x = r.bounds.min.x;
            if (r.bounds.min.y < min.y)
                min.y = r.bounds.min.y;
            if (r.bounds.max.x > max.x)
                max.x = r.bounds.max.x;
            if (r.bounds.max.y > max.y)
                max.y = r.bounds.max.y;
            r.transform.parent = aux;
        }

        return new Vector2(max.x - min.x, max.y - min.y); 
    } 

    /// <summary>
    /// Takes one factor from the tighter axis so the object fits without distortion, capped at 1
    /// with z left at 1. Example: a 92 by 23 object in a 46 by 46 cell gives 46/92 = 0.5, and y
    /// already fits, so the result is (0.5, 0.5, 1).
    /// </summary>
    private static Vector3 GetNewScale(Vector2 objectSize, Vector2 cellSize)
    {
        float minimumScale = 1.0f;

        if (objectSize.x > cellSize.x)
            minimumScale = Mathf.Min(minimumScale,cellSize.x / objectSize.x);

        if (objectSize.y > cellSize.y)
            minimumScale = Mathf.Min(minimumScale,cellSize.y / objectSize.y);

        return new Vector3(minimumScale,minimumScale,1.0f);
    }
}
