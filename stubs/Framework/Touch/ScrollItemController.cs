// Stand-in for the studio framework's ScrollItemController: a scroll list that shows a ScrollData's items in a row (or column) of ItemContainers, scrolls by touch, keeps a selected item and tells its observers about the containers' taps, drags and drops (args: the ItemContainer) and about scroll touches (args: the ScrollTouchController).
using System.Collections.Generic;
using UnityEngine;

public class ScrollItemController : SubjectObserver
{
    public ScrollData m_ScrollData;

    // Whether the list runs down (item i at y = -i * spacing) instead of right (x = i * spacing).
    public bool m_IsVertical;

    // Distance between two items, in local units.
    public float m_Spacing = 120f;

    // Whether scrolling ends on an item, which becomes the selected one.
    public bool m_SnapItems;

    // Speed of ScrollTo moves, in local units per second.
    public float m_ScrollVelocity = 1500f;

    public eScrollBehaviour m_ScrollBehaviourType = eScrollBehaviour.STANDARD;

    public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;

    protected ScrollBehaviour m_ScrollBehaviour;

    // The containers, in the list's order.
    protected List<GameObject> m_ItemContainers = new List<GameObject>();

    protected int m_SelectedIndex;

    private float m_ScrollPosition;
    private bool m_IsItemControllerMoved;
    private ScrollTouchController m_ScrollTouchController;

    public ScrollData ScrollData
    {
        get { return m_ScrollData; }
        set { m_ScrollData = value; }
    }

    public List<GameObject> ItemContainers
    {
        get { return m_ItemContainers; }
    }

    public bool IsVertical
    {
        get { return m_IsVertical; }
    }

    public bool SnapItems
    {
        get { return m_SnapItems; }
    }

    public float ScrollVelocity
    {
        get { return m_ScrollVelocity; }
    }

    // Whether the list scrolled during the last (or current) touch of one of its containers.
    public bool IsItemControllerMoved
    {
        get { return m_IsItemControllerMoved; }
    }

    public int SelectedIndex
    {
        get { return m_SelectedIndex; }
        set { m_SelectedIndex = m_ItemContainers.Count > 0 ? Mathf.Clamp(value, 0, m_ItemContainers.Count - 1) : 0; }
    }

    // For each item, the scroll position that brings it to the list's origin.
    public List<float> ScrollItemReferenceIndex
    {
        get
        {
            List<float> positions = new List<float>();
            for (int i = 0; i < m_ItemContainers.Count; i++)
            {
                positions.Add(i * m_Spacing);
            }
            return positions;
        }
    }

    public float MinScrollPosition
    {
        get { return 0f; }
    }

    public float MaxScrollPosition
    {
        get { return Mathf.Max(0f, (m_ItemContainers.Count - 1) * m_Spacing); }
    }

    // How far the list is scrolled (0: the first item at the origin); kept within the items.
    public float ScrollPosition
    {
        get { return m_ScrollPosition; }
        set
        {
            m_ScrollPosition = Mathf.Clamp(value, MinScrollPosition, MaxScrollPosition);
            UpdateLayout();
        }
    }

    protected virtual void Awake()
    {
        InitBehaviour();
    }

    protected override void Start()
    {
        base.Start();
        if (m_ItemContainers.Count == 0 && m_ScrollData != null)
        {
            ResetScrollController();
        }
    }

    protected virtual void Update()
    {
        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.Update(Time.deltaTime);
        }
    }

    protected virtual void InitBehaviour()
    {
        switch (m_ScrollBehaviourType)
        {
            case eScrollBehaviour.MOMENTUM:
                m_ScrollBehaviour = new MomentumScrollBehaviour(this);
                break;
            case eScrollBehaviour.ONESLIDE:
                m_ScrollBehaviour = new OneSlideScrollBehaviour(this);
                break;
            case eScrollBehaviour.CUSTOM:
                if (m_ScrollBehaviour != null)
                {
                    m_ScrollBehaviour.Initialize(this);
                }
                break;
            default:
                m_ScrollBehaviour = new ScrollBehaviour(this);
                break;
        }
    }

    // Rebuilds the containers from the ScrollData's list, scrolled back to the start.
    public void ResetScrollController()
    {
        if (m_ScrollBehaviour == null)
        {
            InitBehaviour();
        }
        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.StopScrolling();
        }
        ClearItemContainers();
        if (m_ScrollData != null)
        {
            foreach (ScrollDataItem dataItem in m_ScrollData.m_ComponentList)
            {
                if (dataItem == null)
                {
                    continue;
                }
                int count = m_ItemContainers.Count;
                CreateItemContainer("ItemContainer_" + dataItem.name);
                if (m_ItemContainers.Count > count)
                {
                    SetUpItemContainer(m_ItemContainers[m_ItemContainers.Count - 1], dataItem);
                }
            }
        }
        SelectedIndex = m_SelectedIndex;
        m_ScrollPosition = 0f;
        UpdateLayout();
    }

    // The data item of the selected container.
    public ScrollDataItem GetSelectedComponent()
    {
        if (m_SelectedIndex < 0 || m_SelectedIndex >= m_ItemContainers.Count || m_ItemContainers[m_SelectedIndex] == null)
        {
            return null;
        }
        ItemContainer container = m_ItemContainers[m_SelectedIndex].GetComponent<ItemContainer>();
        return container != null ? container.ScrollDataItem : null;
    }

    // Scrolls at this speed to the item with this id, selecting it if select is true.
    public void ScrollTo(float velocity, string itemId, bool select)
    {
        int index = IndexOfItem(itemId);
        if (index < 0)
        {
            return;
        }
        if (select)
        {
            SelectedIndex = index;
        }
        m_ScrollBehaviour.ScrollTo(velocity, ScrollItemReferenceIndex[index], true);
    }

    // Adds a container for an item; the list sets it up and places it.
    protected virtual void CreateItemContainer(string itemContainerName)
    {
        GameObject itemContainerObj = new GameObject(itemContainerName);
        itemContainerObj.AddComponent<ItemContainer>();
        itemContainerObj.transform.parent = transform;
        itemContainerObj.transform.localPosition = Vector3.zero;
        itemContainerObj.transform.localEulerAngles = Vector3.zero;
        itemContainerObj.transform.localScale = Vector3.one;
        itemContainerObj.AddComponent<BoxCollider>();
        m_ItemContainers.Add(itemContainerObj);
    }

    // Called when a scroll move ends.
    public virtual void OnScrollFinished()
    {
        if (m_SnapItems && m_ItemContainers.Count > 0)
        {
            SelectedIndex = NearestIndex(m_ScrollPosition);
        }
    }

    // The item nearest to the origin at this scroll position.
    public int NearestIndex(float scrollPosition)
    {
        if (m_ItemContainers.Count == 0 || m_Spacing <= 0f)
        {
            return 0;
        }
        return Mathf.Clamp(Mathf.RoundToInt(scrollPosition / m_Spacing), 0, m_ItemContainers.Count - 1);
    }

    // Whether a world point is on the list's own collider (true without one).
    public bool Contains(Vector3 worldPoint)
    {
        Collider ownCollider = GetComponent<Collider>();
        if (ownCollider == null)
        {
            return true;
        }
        Bounds bounds = ownCollider.bounds;
        return worldPoint.x >= bounds.min.x && worldPoint.x <= bounds.max.x && worldPoint.y >= bounds.min.y && worldPoint.y <= bounds.max.y;
    }

    // A world move as a move along the list (positive: forward, to the right or down).
    public float AxisDelta(Vector3 worldDelta)
    {
        Vector3 local = transform.InverseTransformVector(worldDelta);
        return m_IsVertical ? -local.y : local.x;
    }

    public float CrossDelta(Vector3 worldDelta)
    {
        Vector3 local = transform.InverseTransformVector(worldDelta);
        return m_IsVertical ? local.x : local.y;
    }

    // The touch area the containers scroll the list through: the one on this object (added when
    // there is none).
    internal ScrollTouchController ContainerScrollTouch
    {
        get
        {
            if (m_ScrollTouchController == null)
            {
                m_ScrollTouchController = GetComponent<ScrollTouchController>();
                if (m_ScrollTouchController == null)
                {
                    m_ScrollTouchController = gameObject.AddComponent<ScrollTouchController>();
                }
                m_ScrollTouchController.m_ScrollItemController = this;
            }
            return m_ScrollTouchController;
        }
    }

    internal void OnScrollTouchBegan(ScrollTouchController scrollTouchCtrl, Vector3 worldPosition)
    {
        m_IsItemControllerMoved = false;
        scrollTouchCtrl.Began(worldPosition);
        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.OnScrollTouchBegin(scrollTouchCtrl);
        }
    }

    internal void OnScrollTouchMoved(ScrollTouchController scrollTouchCtrl, Vector3 worldPosition, float deltaTime)
    {
        if (!scrollTouchCtrl.IsTouching)
        {
            return;
        }
        float delta = scrollTouchCtrl.Moved(worldPosition, deltaTime);
        if (delta != 0f)
        {
            m_IsItemControllerMoved = true;
            if (m_ScrollBehaviour != null)
            {
                m_ScrollBehaviour.OnScrollTouchMove(scrollTouchCtrl, delta);
            }
        }
    }

    internal void OnScrollTouchEnded(ScrollTouchController scrollTouchCtrl)
    {
        if (!scrollTouchCtrl.IsTouching)
        {
            return;
        }
        scrollTouchCtrl.Ended();
        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.OnScrollTouchEnd(scrollTouchCtrl);
        }
    }

    // A container's tap selects its item (and brings it to the origin when the list snaps); taps,
    // drags and drops are passed on to the observers.
    internal void OnItemContainerTouched(ItemContainer container)
    {
        if (container.TouchState == ChocolateChip.TouchStates.TouchEnd && container.TouchSubState == ChocolateChip.TouchSubStates.TouchTap)
        {
            int index = m_ItemContainers.IndexOf(container.gameObject);
            if (index >= 0)
            {
                SelectedIndex = index;
                if (m_SnapItems && m_ScrollBehaviour != null)
                {
                    m_ScrollBehaviour.ScrollTo(m_ScrollVelocity, ScrollItemReferenceIndex[index], true);
                }
            }
        }
        NotifyObservers(container);
    }

    // Puts another container (a dragged one's copy, or the dragged one back) in a slot.
    internal void ReplaceItemContainer(int index, GameObject container)
    {
        if (index >= 0 && index < m_ItemContainers.Count)
        {
            m_ItemContainers[index] = container;
            ItemContainer itemContainer = container.GetComponent<ItemContainer>();
            if (itemContainer != null && itemContainer.ScrollDataItem != null && itemContainer.Item != null)
            {
                itemContainer.ScrollDataItem.m_ToBeDisplayed = itemContainer.Item;
            }
            UpdateLayout();
        }
    }

    private int IndexOfItem(string itemId)
    {
        for (int i = 0; i < m_ItemContainers.Count; i++)
        {
            ItemContainer container = m_ItemContainers[i] != null ? m_ItemContainers[i].GetComponent<ItemContainer>() : null;
            if (container != null && container.m_ItemId == itemId)
            {
                return i;
            }
        }
        return -1;
    }

    private void SetUpItemContainer(GameObject containerObject, ScrollDataItem dataItem)
    {
        ItemContainer container = containerObject.GetComponent<ItemContainer>();
        if (container == null)
        {
            container = containerObject.AddComponent<ItemContainer>();
        }
        container.m_ItemId = dataItem.m_ItemId;
        container.ScrollDataItem = dataItem;
        container.ScrollController = this;
        container.m_IsVertical = m_IsVertical;
        container.TouchPriority = m_TouchPriority;
        if (dataItem.m_ToBeDisplayed != null)
        {
            Transform shown = dataItem.m_ToBeDisplayed.transform;
            shown.parent = containerObject.transform;
            shown.localPosition = Vector3.zero;
            container.Item = dataItem.m_ToBeDisplayed;
        }
        BoxCollider box = containerObject.GetComponent<BoxCollider>();
        if (box != null && box.size == Vector3.one)
        {
            box.size = new Vector3(m_Spacing, m_Spacing, 1f);
        }
        if (m_ScrollData != null)
        {
            m_ScrollData.SetComponentVisible(dataItem, true);
        }
    }

    // Destroys the containers; the objects they show go back under their data items.
    private void ClearItemContainers()
    {
        foreach (GameObject containerObject in m_ItemContainers)
        {
            if (containerObject == null)
            {
                continue;
            }
            ItemContainer container = containerObject.GetComponent<ItemContainer>();
            if (container != null && container.Item != null && container.ScrollDataItem != null
                && container.ScrollDataItem.m_ToBeDisplayed == container.Item)
            {
                container.Item.transform.parent = container.ScrollDataItem.transform;
            }
            Destroy(containerObject);
        }
        m_ItemContainers.Clear();
    }

    // Places the containers: item i at i * spacing along the list, minus the scroll position.
    private void UpdateLayout()
    {
        for (int i = 0; i < m_ItemContainers.Count; i++)
        {
            GameObject containerObject = m_ItemContainers[i];
            if (containerObject == null)
            {
                continue;
            }
            float along = i * m_Spacing - m_ScrollPosition;
            Vector3 local = m_IsVertical ? new Vector3(0f, -along, 0f) : new Vector3(along, 0f, 0f);
            containerObject.transform.position = transform.TransformPoint(local);
        }
    }
}
