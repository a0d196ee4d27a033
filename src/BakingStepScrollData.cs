/*
 * Reads one scroll list's settings and item list from an XML SecurityElement into read-only
 * properties. The constructor calls LoadScrollData, which runs LoadScrollAttributes on the
 * element's own attributes and then LoadScrollItems on its ScrollItem children. Each attribute is
 * optional, and a missing one leaves the field's initializer value in place. Items become
 * sScrollItem entries holding only their name. All three loaders are virtual, so a subclass can
 * change the parsing.
 */
using System;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;

public class BakingStepScrollData
{
    #region const tags and strings

    /// <summary>
    /// The three defaults below are prefab names used when the element gives no scrollDataPrefab,
    /// itemPrefab or clearItemPrefab attribute.
    /// </summary>
    protected const string DEFAULT_SCROLLDATA_PREFAB_PATH_SUFFIX = "DefaultScrollData";

    protected const string DEFAULT_SCROLLITEM_PREFAB_SUFFIX = "DefaultScrollDataItem";

    protected const string DEFAULT_CLEAR_SCROLLITEM_PREFAB_SUFFIX = "DefaultClear";


    /// <summary>
    /// The attribute names that follow are the keys looked up in SecurityElement.Attributes. Each
    /// must match the XML exactly, since Hashtable lookups are case-sensitive.
    /// </summary>
    protected const string NAME_ATTRIBUTE_TAG = "name";

	protected const string SPECIAL_ATTRIBUTE_TAG = "special";

    protected const string USE_CLEAR_ITEM_TAG = "useClearItem";

    protected const string CLEAR_ITEM_PREFAB_TAG = "clearItemPrefab";

    protected const string ITEM_PREFAB_TAG = "itemPrefab";

    protected const string SCROLL_DATA_PREFAB_TAG = "scrollDataPrefab";

    protected const string SPRITE_ATLAS_ATTRIBUTE_TAG = "spriteAtlas";

    protected const string SPACING_BETWEEN_ITEMS_TAG = "spacing";

    protected const string CENTERED_TRAY_ITEMS_TAG = "centered";

    protected const string HIGHLIGHT_ATTRIBUTE_TAG = "highlightSelected";

    protected const string LOAD_FROM_ITEMS_ADDED_IN_STEP_TAG = "loadFromItemsAddedInStep";

    /// <summary>
    /// Tag of the child elements that LoadScrollItems turns into entries.
    /// </summary>
    protected const string ELEMENT_SCROLLITEM = "ScrollItem";

    #endregion //const tags and strings

    protected bool m_UseClearItem = false;
    protected bool m_HighlightSelectedItem = false;

    protected string m_ID = string.Empty;
    protected string m_ClearItemPrefab = DEFAULT_CLEAR_SCROLLITEM_PREFAB_SUFFIX;
    protected string m_ScrollItemPrefab = DEFAULT_SCROLLITEM_PREFAB_SUFFIX;
    protected string m_ScrollDataPrefab = DEFAULT_SCROLLDATA_PREFAB_PATH_SUFFIX;

    protected string m_IconAtlasPath = string.Empty;

    /// <summary>
    /// Used as spacing when the element has no spacing attribute.
    /// </summary>
    protected float m_Spacing = 120.0f;

	protected bool m_CenteredTrayItems = true;

	protected List<sScrollItem> m_Items = new List<sScrollItem>();

    protected string m_LoadScrollDataFromItemsAddedInStep = string.Empty;

	/// <summary>
	/// One list entry, built from a ScrollItem element's name attribute.
	/// </summary>
	public struct sScrollItem
	{
        public string m_ItemId;
		
		public sScrollItem(string itemId)
		{
			m_ItemId = itemId;
		}
	}

    #region constructor

    /// <summary>
    /// LoadScrollData is virtual and is called here, so an override in a subclass runs before that
    /// subclass's constructor body and field initializers.
    /// </summary>
    public BakingStepScrollData(SecurityElement scrollDataElement)
    {
        LoadScrollData(scrollDataElement);
    }

    #endregion //constructor

    #region public properties

    public string ID
    {
        get { return m_ID; }
    }

    public string ClearItemPrefab
    {
        get { return m_ClearItemPrefab; }
    }

    public bool UseClearItem
    {
        get { return m_UseClearItem; }
    }

    public string ScrollItemPrefab
    {
        get { return m_ScrollItemPrefab; }
    }

    public string ScrollDataPrefab
    {
        get { return m_ScrollDataPrefab; }
    }

    /// <summary>
    /// Returns the live list, so callers that add to it change this object's items.
    /// </summary>
    public List<sScrollItem> ScrollItems
    {
        get { return m_Items; }
    }

    public string IconAtlasPath
    {
        get { return m_IconAtlasPath; }
    }

    public float Spacing
    {
        get { return m_Spacing; }
    }

    public bool HightlightSelectedItem
    {
        get { return m_HighlightSelectedItem; }
    }

    public string LoadScrollDataFromItemsAddedInStep
    {
        get { return m_LoadScrollDataFromItemsAddedInStep; }
    }

	public bool CenteredTrayItems
	{
		get { return m_CenteredTrayItems; }
	}

    #endregion //public properties

    #region protected functions

    protected virtual void LoadScrollData(SecurityElement scrollDataElement)
    {
        if (scrollDataElement != null)
        {
            LoadScrollAttributes(scrollDataElement);

            LoadScrollItems(scrollDataElement.GetElementsByTagName(ELEMENT_SCROLLITEM));
        }
    }

    protected virtual void LoadScrollAttributes(SecurityElement scrollDataElement)
    {
        if (scrollDataElement != null && scrollDataElement.Attributes != null)
        {
            // Attributes are checked one by one. For example, name="x" spacing="80" sets m_ID to
            // "x" and m_Spacing to 80 and keeps every other default.
            if (scrollDataElement.Attributes.ContainsKey(NAME_ATTRIBUTE_TAG))
            {
                m_ID = (string)scrollDataElement.Attributes[NAME_ATTRIBUTE_TAG];
            }
            if (scrollDataElement.Attributes.ContainsKey(USE_CLEAR_ITEM_TAG))
            {
                // bool.Parse accepts only "true" or "false", in any case and with surrounding
                // whitespace. Anything else throws FormatException and stops the load.
                m_UseClearItem = bool.Parse((string)scrollDataElement.Attributes[USE_CLEAR_ITEM_TAG]);
            }
            if (scrollDataElement.Attributes.ContainsKey(CLEAR_ITEM_PREFAB_TAG))
            {
                m_ClearItemPrefab = (string)scrollDataElement.Attributes[CLEAR_ITEM_PREFAB_TAG];
            }
            if (scrollDataElement.Attributes.ContainsKey(ITEM_PREFAB_TAG))
            {
                m_ScrollItemPrefab = (string)scrollDataElement.Attributes[ITEM_PREFAB_TAG];
            }
            if (scrollDataElement.Attributes.ContainsKey(SCROLL_DATA_PREFAB_TAG))
            {
                m_ScrollDataPrefab = (string)scrollDataElement.Attributes[SCROLL_DATA_PREFAB_TAG];
            }
            if (scrollDataElement.Attributes.ContainsKey(SPRITE_ATLAS_ATTRIBUTE_TAG))
            {
                m_IconAtlasPath = (string)scrollDataElement.Attributes[SPRITE_ATLAS_ATTRIBUTE_TAG];
            }
            if (scrollDataElement.Attributes.ContainsKey(SPACING_BETWEEN_ITEMS_TAG))
            {
                // Parsed with the invariant culture, so a value such as "12.5" reads the same
                // under any locale.
                m_Spacing = float.Parse(scrollDataElement.Attribute(SPACING_BETWEEN_ITEMS_TAG), System.Globalization.CultureInfo.InvariantCulture);
            }
			if (scrollDataElement.Attributes.ContainsKey(CENTERED_TRAY_ITEMS_TAG))
			{
				// Same bool.Parse rule as useClearItem: any value other than true or false throws.
				m_CenteredTrayItems = bool.Parse(scrollDataElement.Attribute(CENTERED_TRAY_ITEMS_TAG));
			}
            if (scrollDataElement.Attributes.ContainsKey(HIGHLIGHT_ATTRIBUTE_TAG))
            {
                m_HighlightSelectedItem = bool.Parse(scrollDataElement.Attribute(HIGHLIGHT_ATTRIBUTE_TAG));
            }
            if (scrollDataElement.Attributes.ContainsKey(LOAD_FROM_ITEMS_ADDED_IN_STEP_TAG))
            {
                m_LoadScrollDataFromItemsAddedInStep = scrollDataElement.Attribute(LOAD_FROM_ITEMS_ADDED_IN_STEP_TAG);
            }
        }
    }

	protected virtual void LoadScrollItems(ArrayList scrollItemList)
	{
		if (scrollItemList != null)
		{
			foreach (SecurityElement scrollItemElement in scrollItemList)
			{
                // ScrollItem elements without a name attribute are skipped. Duplicate names are
                // kept, and document order is preserved.
                if (scrollItemElement.Attributes != null && scrollItemElement.Attributes.ContainsKey(NAME_ATTRIBUTE_TAG))
                {
                    string itemName = (string)scrollItemElement.Attributes[NAME_ATTRIBUTE_TAG];
                    sScrollItem scrollItem = new sScrollItem(itemName);
                    m_Items.Add(scrollItem);
                }
			}
		}
	}

    #endregion //protected functions
}
