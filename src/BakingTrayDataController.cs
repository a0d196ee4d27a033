using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The content of a step's tray: builds one scroll list per ScrollData of the step's tray XML
/// (BakingTrayData), shows one of them in the tray's scroll controller and highlights items.
/// A list comes from the prefab "Prefabs/GameScene/Tray/ScrollData/" + its scrollDataPrefab and
/// its items from "Prefabs/GameScene/Tray/ScrollDataItem/" + itemPrefab; where a prefab is not
/// there, a plain object carries a BakingInGameScrollData or a DraggableScrollDataItem, and a tray
/// without a scroll controller gets a DraggableScrollItemController with its ScrollTouchController
/// (the touch area, a BoxCollider).
/// </summary>
public class BakingTrayDataController : MonoBehaviour
{
    public const string SCROLL_DATA_PREFAB_PATH = RecipeAssetsLoader.PREFAB_ROOT + "Tray/ScrollData/";
    public const string SCROLL_DATA_ITEM_PREFAB_PATH = RecipeAssetsLoader.PREFAB_ROOT + "Tray/ScrollDataItem/";

    /// <summary>
    /// Id of the item that clears what the other items added (scroll data attribute useClearItem).
    /// </summary>
    public const string CLEAR_ITEM_ID = "Clear";

    public ScrollItemController m_ScrollItemController;

    public ScrollTouchController m_ScrollTouchController;

    protected readonly List<string> m_ScrollDataIds = new List<string>();
    protected readonly Dictionary<string, ScrollData> m_ScrollDatas = new Dictionary<string, ScrollData>();
    protected readonly Dictionary<string, float> m_ScrollDataSpacings = new Dictionary<string, float>();

    private BakingTrayData m_TrayData;

    /// <summary>
    /// The list the tray shows.
    /// </summary>
    public ScrollData CurrentScrollData
    {
        get { return m_ScrollItemController != null ? m_ScrollItemController.ScrollData : null; }
    }

    /// <summary>
    /// Builds the lists of the tray data (in the order of their names) and shows the first.
    /// </summary>
    public virtual void LoadScrollDatas(BakingTrayData trayData)
    {
        FindOrCreateScrollControllers();
        if (trayData == null)
        {
            return;
        }

        // The lists are built for one step's tray: another step's (of this recipe or of a later one)
        // builds its own from its items, its locks and its rewards; the same step shown again keeps them.
        if (trayData != m_TrayData)
        {
            foreach (ScrollData oldScrollData in m_ScrollDatas.Values)
            {
                if (oldScrollData != null)
                {
                    Destroy(oldScrollData.gameObject);
                }
            }
            m_ScrollDataIds.Clear();
            m_ScrollDatas.Clear();
            m_ScrollDataSpacings.Clear();
            m_TrayData = trayData;
        }

        foreach (KeyValuePair<string, BakingStepScrollData> pair in trayData.ScrollDatas)
        {
            if (m_ScrollDatas.ContainsKey(pair.Key))
            {
                continue;
            }
            ScrollData scrollData = CreateScrollData(pair.Value);
            m_ScrollDataIds.Add(pair.Key);
            m_ScrollDatas.Add(pair.Key, scrollData);
            m_ScrollDataSpacings.Add(pair.Key, pair.Value.Spacing);
        }

        if (m_ScrollDataIds.Count > 0)
        {
            SelectScrollData(m_ScrollDataIds[0]);
        }
    }

    /// <summary>
    /// Shows the named list in the tray (a tab of the tray), filled again from its items and laid
    /// out with its spacing; an unknown name changes nothing.
    /// </summary>
    public virtual void SelectScrollData(string scrollDataId)
    {
        if (scrollDataId == null || !m_ScrollDatas.ContainsKey(scrollDataId) || m_ScrollItemController == null)
        {
            return;
        }

        foreach (KeyValuePair<string, ScrollData> pair in m_ScrollDatas)
        {
            if (pair.Value != null)
            {
                pair.Value.gameObject.SetActive(pair.Key == scrollDataId);
            }
        }

        ScrollData scrollData = m_ScrollDatas[scrollDataId];
        scrollData.Initialization(true);
        m_ScrollItemController.m_Spacing = m_ScrollDataSpacings[scrollDataId];
        m_ScrollItemController.ScrollData = scrollData;
        m_ScrollItemController.ResetScrollController();
    }

    /// <summary>
    /// Highlights the item with this id in the shown list and takes the highlight off the others.
    /// </summary>
    public virtual void HighlightItem(string itemId)
    {
        ScrollData scrollData = CurrentScrollData;
        if (scrollData == null)
        {
            return;
        }

        foreach (ScrollDataItem dataItem in scrollData.m_ComponentList)
        {
            if (dataItem == null || dataItem.m_ToBeDisplayed == null)
            {
                continue;
            }
            bool highlight = dataItem.m_ItemId == itemId;
            foreach (BakingHighlightComponent highlightComponent in dataItem.m_ToBeDisplayed.GetComponentsInChildren<BakingHighlightComponent>(true))
            {
                if (highlight)
                {
                    highlightComponent.Highlight();
                }
                else
                {
                    highlightComponent.Unhighlight();
                }
            }
        }
    }

    protected virtual void FindOrCreateScrollControllers()
    {
        if (m_ScrollItemController == null)
        {
            m_ScrollItemController = GetComponentInChildren<ScrollItemController>();
        }
        if (m_ScrollItemController == null)
        {
            GameObject controllerObject = new GameObject("ScrollItemController");
            controllerObject.transform.parent = transform;
            controllerObject.transform.localPosition = Vector3.zero;
            m_ScrollItemController = controllerObject.AddComponent<DraggableScrollItemController>();
        }

        if (m_ScrollTouchController == null)
        {
            m_ScrollTouchController = GetComponentInChildren<ScrollTouchController>();
        }
        if (m_ScrollTouchController == null)
        {
            if (m_ScrollItemController.GetComponent<BoxCollider>() == null)
            {
                m_ScrollItemController.gameObject.AddComponent<BoxCollider>();
            }
            m_ScrollTouchController = m_ScrollItemController.gameObject.AddComponent<ScrollTouchController>();
            m_ScrollTouchController.m_ScrollItemController = m_ScrollItemController;
        }
    }

    protected virtual ScrollData CreateScrollData(BakingStepScrollData stepScrollData)
    {
        GameObject prefab = Resources.Load(SCROLL_DATA_PREFAB_PATH + stepScrollData.ScrollDataPrefab) as GameObject;
        GameObject scrollDataObject = prefab != null ? Instantiate(prefab) as GameObject : new GameObject();
        scrollDataObject.name = stepScrollData.ID;
        scrollDataObject.transform.parent = m_ScrollItemController.transform;
        scrollDataObject.transform.localPosition = Vector3.zero;

        ScrollData scrollData = scrollDataObject.GetComponent<ScrollData>();
        if (scrollData == null)
        {
            scrollData = scrollDataObject.AddComponent<BakingInGameScrollData>();
        }
        BakingInGameScrollData bakingScrollData = scrollData as BakingInGameScrollData;
        if (bakingScrollData != null)
        {
            bakingScrollData.HighlightSelectedItem = stepScrollData.HightlightSelectedItem;
        }

        BudgeSpriteAtlasData iconAtlas = null;
        if (!string.IsNullOrEmpty(stepScrollData.IconAtlasPath))
        {
            iconAtlas = Resources.Load(stepScrollData.IconAtlasPath, typeof(BudgeSpriteAtlasData)) as BudgeSpriteAtlasData;
        }

        if (stepScrollData.UseClearItem)
        {
            AddScrollDataItem(scrollDataObject.transform, stepScrollData.ClearItemPrefab, CLEAR_ITEM_ID, iconAtlas);
        }
        foreach (string itemId in GetItemIds(stepScrollData))
        {
            AddScrollDataItem(scrollDataObject.transform, stepScrollData.ScrollItemPrefab, itemId, iconAtlas);
        }

        scrollDataObject.SetActive(false);
        return scrollData;
    }

    /// <summary>
    /// The items of the XML, or the items added in the step the list is loaded from.
    /// </summary>
    protected virtual List<string> GetItemIds(BakingStepScrollData stepScrollData)
    {
        List<string> itemIds = new List<string>();
        if (!string.IsNullOrEmpty(stepScrollData.LoadScrollDataFromItemsAddedInStep))
        {
            RecipeStep step = RecipeManager.Instance.Recipe != null ? RecipeManager.Instance.Recipe.GetRecipeStep(stepScrollData.LoadScrollDataFromItemsAddedInStep) : null;
            if (step != null)
            {
                itemIds.AddRange(step.AddedItems.Keys);
            }
            return itemIds;
        }

        foreach (BakingStepScrollData.sScrollItem scrollItem in stepScrollData.ScrollItems)
        {
            itemIds.Add(scrollItem.m_ItemId);
        }
        return itemIds;
    }

    /// <summary>
    /// Adds an item to the list unless the list's prefab already has one with this id.
    /// </summary>
    protected virtual void AddScrollDataItem(Transform scrollDataTransform, string prefabName, string itemId, BudgeSpriteAtlasData iconAtlas)
    {
        foreach (ScrollDataItem existing in scrollDataTransform.GetComponentsInChildren<ScrollDataItem>(true))
        {
            if (existing.m_ItemId == itemId)
            {
                return;
            }
        }

        GameObject prefab = Resources.Load(SCROLL_DATA_ITEM_PREFAB_PATH + prefabName) as GameObject;
        GameObject itemObject = prefab != null ? Instantiate(prefab) as GameObject : new GameObject();
        itemObject.name = itemId;
        itemObject.transform.parent = scrollDataTransform;
        itemObject.transform.localPosition = Vector3.zero;

        ScrollDataItem dataItem = itemObject.GetComponent<ScrollDataItem>();
        if (dataItem == null)
        {
            dataItem = itemObject.AddComponent<DraggableScrollDataItem>();
        }
        dataItem.m_ItemId = itemId;

        if (dataItem.m_ToBeDisplayed == null)
        {
            GameObject icon = new GameObject(itemId + "Icon");
            icon.transform.parent = itemObject.transform;
            icon.transform.localPosition = Vector3.zero;
            if (iconAtlas != null)
            {
                BudgeSprite sprite = icon.AddComponent<BudgeSprite>();
                sprite.AtlasData = iconAtlas;
                sprite.SwitchSprite(itemId);
            }
            dataItem.m_ToBeDisplayed = icon;
        }
    }
}
