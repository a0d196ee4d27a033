// Stand-in for the studio framework's DraggableScrollItemController: a ScrollItemController whose containers can be dragged out (DraggableItemContainers), parented under an optional container manager.
using UnityEngine;

public class DraggableScrollItemController : ScrollItemController
{
    public bool m_ItemContainerIsDraggable = true;

    // Parent of the containers and maker of the copies left in a dragged container's slot.
    public DraggableItemContainerManager m_ItemContainersManager;

    public bool m_AutoDestroyDraggableItemContainer = true;

    public bool m_HandleTouchesOutOfBounds = true;

    // World distance before a touch on a container counts as a scroll or a drag.
    public float m_ItemDragDeltaTolerance = 10f;

    protected override void CreateItemContainer(string itemContainerName)
    {
        if (!m_ItemContainerIsDraggable)
        {
            base.CreateItemContainer(itemContainerName);
            return;
        }

        GameObject itemContainerObj = new GameObject(itemContainerName);
        DraggableItemContainer itemContainer = itemContainerObj.AddComponent<DraggableItemContainer>();
        itemContainer.m_IsVertical = m_IsVertical;
        itemContainer.m_DragDeltaTolerance = m_ItemDragDeltaTolerance;
        itemContainer.ScrollController = this;
        itemContainer.ItemContainersManager = m_ItemContainersManager;
        itemContainer.TouchPriority = m_TouchPriority;
        itemContainer.m_AutoDestroy = m_AutoDestroyDraggableItemContainer;
        itemContainer.m_HandleTouchesOutOfBounds = m_HandleTouchesOutOfBounds;

        GameObject scrollObject = m_ItemContainersManager != null ? m_ItemContainersManager.gameObject : gameObject;
        itemContainerObj.transform.parent = scrollObject.transform;
        itemContainerObj.transform.localPosition = Vector3.zero;
        itemContainerObj.transform.localEulerAngles = Vector3.zero;
        itemContainerObj.transform.localScale = Vector3.one;
        itemContainerObj.AddComponent<BoxCollider>();

        m_ItemContainers.Add(itemContainerObj);
    }
}
