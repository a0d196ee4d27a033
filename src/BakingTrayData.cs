/*
 * Builds one tray's description from an XML SecurityElement. It reads the tray and tabs prefab
 * names from attributes and then turns each ScrollData child into a BakingStepScrollData. Those
 * children are stored in a SortedDictionary keyed by their ID, so iterating ScrollDatas yields
 * them in key order rather than document order.
 */
using System;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;

public class BakingTrayData
{
    #region const tags and strings

    protected const string DEFAULT_TRAY_PREFAB = "DefaultTray";

	/// <summary>
	/// A public path constant. Nothing in this class uses it.
	/// </summary>
	public const string TAB_PREFAB_PATH = "Tray/ButtonGroup/";

    protected const string PREFAB_PATH_ATTRIBUTE_TAG = "prefab";

    protected const string TABS_PREFAB_ATTRIBUTE_TAG = "tabsPrefab";

    protected const string ELEMENT_SCROLLDATA = "ScrollData";

    #endregion //const tags and strings

    protected string m_TrayPrefabPath = DEFAULT_TRAY_PREFAB;

    protected string m_TrayTabsPrefabPath = string.Empty;

    /// <summary>
    /// Keyed by BakingStepScrollData.ID, the name attribute of each ScrollData element.
    /// </summary>
    protected SortedDictionary<string, BakingStepScrollData> m_ScrollDatas = new SortedDictionary<string, BakingStepScrollData>();

    #region constructors

    /// <summary>
    /// Calls the virtual LoadTrayData, so a subclass override runs before that subclass's
    /// constructor body.
    /// </summary>
    public BakingTrayData(SecurityElement trayElement)
    {
        LoadTrayData(trayElement);
    }

    #endregion //constructors

    #region public properties

    public string TrayPrefabName
    {
        get { return m_TrayPrefabPath; }
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy.
    /// </summary>
    public SortedDictionary<string, BakingStepScrollData> ScrollDatas
    {
        get { return m_ScrollDatas; }
    }

    public string TrayTabsPrefabName
    {
        get { return m_TrayTabsPrefabPath; }
    }

    #endregion //public properties

    #region protected functions

    protected virtual void LoadTrayData(SecurityElement trayElement)
    {
        if (trayElement != null && trayElement.Attributes != null)
        {
            if (trayElement.Attributes.ContainsKey(PREFAB_PATH_ATTRIBUTE_TAG))
            {
                // If the attribute is missing, the tray keeps the DefaultTray prefab and empty
                // tabs prefab set by the field initializers.
                m_TrayPrefabPath = trayElement.Attribute(PREFAB_PATH_ATTRIBUTE_TAG);
            }
            if (trayElement.Attributes.ContainsKey(TABS_PREFAB_ATTRIBUTE_TAG))
            {
                m_TrayTabsPrefabPath = trayElement.Attribute(TABS_PREFAB_ATTRIBUTE_TAG);
            }
        }
        // Each ScrollData element returned is parsed in turn. The result is checked for null
        // before the loop.
        ArrayList xmlScrollDataList = trayElement.GetElementsByTagName(ELEMENT_SCROLLDATA);
        if (xmlScrollDataList != null)
        {
            foreach (SecurityElement scrollDataElement in xmlScrollDataList)
            {
                LoadScrollData(scrollDataElement);
            }
        }
    }

    protected virtual void LoadScrollData(SecurityElement scrollDataElement)
    {
        if (scrollDataElement != null)
        {
            BakingStepScrollData scrollData = new BakingStepScrollData(scrollDataElement);
            // Dictionary.Add throws ArgumentException when two ScrollData elements share the same
            // ID, which aborts the rest of the load.
            m_ScrollDatas.Add(scrollData.ID, scrollData);
        }
    }

    #endregion //protected functions
}
