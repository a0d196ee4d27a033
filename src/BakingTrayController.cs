using UnityEngine;

/// <summary>
/// The tray of a step screen: it opens and closes (in m_TransitionDuration, sliding between its
/// closed and opened local positions when they differ), shows the lists its BakingTrayDataController builds from the step's tray XML, and
/// tells its listener (the step view) about taps, drags and drops on its items. Its optional tab
/// buttons ("Prefabs/GameScene/Tray/ButtonGroup/" + the tray's tabsPrefab) switch between the
/// lists, each button named after its list. It can highlight and pulse items.
/// </summary>
public class BakingTrayController : ItemManager
{
    public enum eTrayState
    {
        CLOSED,
        OPENING,
        OPENED,
        CLOSING
    }

    public const string TRAY_PREFAB_PATH = RecipeAssetsLoader.PREFAB_ROOT + "Tray/";
    public const string TAB_BUTTONS_PREFAB_PATH = RecipeAssetsLoader.PREFAB_ROOT + BakingTrayData.TAB_PREFAB_PATH;

    public Vector3 m_ClosedLocalPosition = Vector3.zero;
    public Vector3 m_OpenedLocalPosition = Vector3.zero;
    public float m_TransitionDuration = GameConstants.UI_PANEL_ANIMATION_DURATION;

    [SerializeField]
    protected BakingTrayDataController m_TrayDataController = null;

    protected GameObject m_TabButtons = null;
    protected eTrayState m_TrayState = eTrayState.CLOSED;
    protected float m_TransitionTime = 0f;
    protected bool m_AutoScrollOnStart = true;
    protected bool m_HasBeenOpened = false;
    protected IBakingTrayListener m_TrayListener = null;

    public IBakingTrayListener TrayListener
    {
        get { return m_TrayListener; }
        set { m_TrayListener = value; }
    }

    public BakingTrayDataController TrayDataController
    {
        get { return m_TrayDataController; }
    }

    /// <summary>
    /// The tab buttons, or null when the tray has none.
    /// </summary>
    public GameObject TabButtons
    {
        get { return m_TabButtons; }
    }

    public eTrayState TrayState
    {
        get { return m_TrayState; }
    }

    /// <summary>
    /// Whether the first opening scrolls the list to its first item.
    /// </summary>
    public bool AutoScrollOnStart
    {
        get { return m_AutoScrollOnStart; }
        set { m_AutoScrollOnStart = value; }
    }

    /// <summary>
    /// A closed tray for the step's tray data, under parent: the prefab
    /// "Prefabs/GameScene/Tray/" + the tray's prefab name, or a plain object with a
    /// BakingTrayController when there is none.
    /// </summary>
    public static BakingTrayController CreateTray(BakingTrayData trayData, Transform parent)
    {
        if (trayData == null)
        {
            return null;
        }

        GameObject prefab = Resources.Load(TRAY_PREFAB_PATH + trayData.TrayPrefabName) as GameObject;
        GameObject trayObject = prefab != null ? Instantiate(prefab) as GameObject : new GameObject();
        trayObject.name = trayData.TrayPrefabName;
        trayObject.transform.parent = parent;

        BakingTrayController tray = trayObject.GetComponent<BakingTrayController>();
        if (tray == null)
        {
            tray = trayObject.AddComponent<BakingTrayController>();
        }
        tray.LoadTray(trayData);
        return tray;
    }

    /// <summary>
    /// Builds the tray's lists and tab buttons and listens to its items; the tray starts closed.
    /// </summary>
    public virtual void LoadTray(BakingTrayData trayData)
    {
        if (m_TrayDataController == null)
        {
            m_TrayDataController = GetComponentInChildren<BakingTrayDataController>();
        }
        if (m_TrayDataController == null)
        {
            m_TrayDataController = gameObject.AddComponent<BakingTrayDataController>();
        }
        m_TrayDataController.LoadScrollDatas(trayData);
        if (m_TrayDataController.m_ScrollItemController != null)
        {
            m_TrayDataController.m_ScrollItemController.RegisterObserver(this);
        }

        if (trayData != null && !string.IsNullOrEmpty(trayData.TrayTabsPrefabName) && m_TabButtons == null)
        {
            LoadTabButtons(trayData.TrayTabsPrefabName);
        }

        m_TrayState = eTrayState.CLOSED;
        if (Slides)
        {
            transform.localPosition = m_ClosedLocalPosition;
        }
    }

    public virtual void OpenTray()
    {
        if (m_TrayState == eTrayState.OPENED || m_TrayState == eTrayState.OPENING)
        {
            return;
        }

        StartTransition(eTrayState.OPENING);

        if (!m_HasBeenOpened)
        {
            m_HasBeenOpened = true;
            if (m_AutoScrollOnStart)
            {
                ScrollData scrollData = m_TrayDataController != null ? m_TrayDataController.CurrentScrollData : null;
                if (scrollData != null && scrollData.m_ComponentList.Count > 0 && scrollData.m_ComponentList[0] != null)
                {
                    ScrollToItem(scrollData.m_ComponentList[0].m_ItemId);
                }
            }
        }
    }

    public virtual void CloseTray()
    {
        if (m_TrayState == eTrayState.CLOSED || m_TrayState == eTrayState.CLOSING)
        {
            return;
        }

        StartTransition(eTrayState.CLOSING);
    }

    public void HighlightItem(string itemId)
    {
        if (m_TrayDataController != null)
        {
            m_TrayDataController.HighlightItem(itemId);
        }
    }

    /// <summary>
    /// Starts the pulse hint of the item (a new reward); forcePulsing pulses it even where the
    /// hint would wait.
    /// </summary>
    public void PulseItem(string itemId, bool forcePulsing)
    {
        ScrollDataItem dataItem = GetScrollDataItem(itemId);
        if (dataItem == null || dataItem.m_ToBeDisplayed == null)
        {
            return;
        }

        BakingPulseHint pulseHint = dataItem.m_ToBeDisplayed.GetComponentInChildren<BakingPulseHint>();
        if (pulseHint != null)
        {
            pulseHint.StartPulsing(forcePulsing, false);
        }
    }

    /// <summary>
    /// Stops the pulse hints of all items of the shown list and/or removes the particle effects
    /// put on them.
    /// </summary>
    public void StopPulsingItems(bool stopPulsing, bool removeParticles)
    {
        ScrollData scrollData = m_TrayDataController != null ? m_TrayDataController.CurrentScrollData : null;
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
            foreach (BakingPulseHint pulseHint in dataItem.m_ToBeDisplayed.GetComponentsInChildren<BakingPulseHint>(true))
            {
                if (stopPulsing)
                {
                    pulseHint.StopPulsing();
                }
                if (removeParticles)
                {
                    foreach (ParticleSystem particles in pulseHint.GetComponentsInChildren<ParticleSystem>(true))
                    {
                        Destroy(particles.gameObject);
                    }
                }
            }
        }
    }

    protected virtual void Update()
    {
        if (m_TrayState != eTrayState.OPENING && m_TrayState != eTrayState.CLOSING)
        {
            return;
        }

        m_TransitionTime += Time.deltaTime;
        float ratio = m_TransitionDuration > 0f ? Mathf.Clamp01(m_TransitionTime / m_TransitionDuration) : 1f;
        bool opening = m_TrayState == eTrayState.OPENING;
        if (Slides)
        {
            transform.localPosition = opening
                ? Vector3.Lerp(m_ClosedLocalPosition, m_OpenedLocalPosition, ratio)
                : Vector3.Lerp(m_OpenedLocalPosition, m_ClosedLocalPosition, ratio);
        }

        if (ratio >= 1f)
        {
            m_TrayState = opening ? eTrayState.OPENED : eTrayState.CLOSED;
        }
    }

    protected override void OnDestroy()
    {
        if (m_TrayDataController != null && m_TrayDataController.m_ScrollItemController != null)
        {
            m_TrayDataController.m_ScrollItemController.UnregisterObserver(this);
        }
        m_TrayListener = null;
        base.OnDestroy();
    }

    protected override void OnItemTouchTap(ItemContainer itemContainer)
    {
        base.OnItemTouchTap(itemContainer);
        if (m_TrayListener != null)
        {
            m_TrayListener.OnItemTouchTap(itemContainer);
        }
    }

    protected override void OnItemTouchDrag(ItemContainer itemContainer)
    {
        base.OnItemTouchDrag(itemContainer);
        if (m_TrayListener != null)
        {
            m_TrayListener.OnItemTouchDrag(itemContainer);
        }
    }

    protected override void OnItemTouchDrop(ItemContainer itemContainer)
    {
        base.OnItemTouchDrop(itemContainer);
        if (m_TrayListener != null)
        {
            m_TrayListener.OnItemTouchDrop(itemContainer);
        }
    }

    /// <summary>
    /// A tab button shows the list it is named after.
    /// </summary>
    protected override void OnButtonFire(UIButton button)
    {
        base.OnButtonFire(button);
        if (button != null && m_TabButtons != null && m_TrayDataController != null && button.transform.IsChildOf(m_TabButtons.transform))
        {
            m_TrayDataController.SelectScrollData(button.name);
        }
    }

    protected ScrollDataItem GetScrollDataItem(string itemId)
    {
        ScrollData scrollData = m_TrayDataController != null ? m_TrayDataController.CurrentScrollData : null;
        return (scrollData != null && !string.IsNullOrEmpty(itemId)) ? scrollData.GetScrollDataItemItemByItemId(itemId) : null;
    }

    /// <summary>
    /// Scrolls the shown list to the item and selects it.
    /// </summary>
    protected void ScrollToItem(string itemId)
    {
        if (m_TrayDataController == null || m_TrayDataController.m_ScrollItemController == null || string.IsNullOrEmpty(itemId))
        {
            return;
        }
        ScrollItemController scrollItemController = m_TrayDataController.m_ScrollItemController;
        scrollItemController.ScrollTo(scrollItemController.ScrollVelocity, itemId, true);
    }

    /// <summary>
    /// The tray moves only when its closed and opened positions differ.
    /// </summary>
    private bool Slides
    {
        get { return m_ClosedLocalPosition != m_OpenedLocalPosition; }
    }

    private void StartTransition(eTrayState state)
    {
        m_TrayState = state;
        m_TransitionTime = 0f;
        if (m_TransitionDuration <= 0f)
        {
            if (Slides)
            {
                transform.localPosition = state == eTrayState.OPENING ? m_OpenedLocalPosition : m_ClosedLocalPosition;
            }
            m_TrayState = state == eTrayState.OPENING ? eTrayState.OPENED : eTrayState.CLOSED;
        }
    }

    private void LoadTabButtons(string tabsPrefabName)
    {
        GameObject prefab = Resources.Load(TAB_BUTTONS_PREFAB_PATH + tabsPrefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogWarning("BakingTrayController: no tab buttons at Resources/" + TAB_BUTTONS_PREFAB_PATH + tabsPrefabName);
            return;
        }

        m_TabButtons = Instantiate(prefab) as GameObject;
        m_TabButtons.name = tabsPrefabName;
        m_TabButtons.transform.parent = transform;
        foreach (UIButton button in m_TabButtons.GetComponentsInChildren<UIButton>(true))
        {
            button.RegisterObserver(this);
        }
    }
}
