using UnityEngine;
using ChocolateChip;

////////////////////////////////////////////////////////////////////////////////
// LunchboxDraggableScrollItemController
// Specialises the DraggableScrollItemController to work with LunchBoxDraggableItemContainer
////////////////////////////////////////////////////////////////////////////////
public class LunchboxDraggableScrollItemController : DraggableScrollItemController
{
    //////////////////////////////////////////////////////////////////////////
    // CreateItemContainer - creates a different item container when draggable
    // old hierarchy: ScrollItemController -> ItemContainerManager -> ItemContainer
    //            OR: ScrollItemController -> ItemContainer
    // new hierarchy: ScrollItemController -> ItemContainerManager -> ItemContainer -> Item
    //                                                             -> BoxCollider
    //            OR: ScrollItemController -> ItemContainer -> Item
    //                                                      -> BoxCollider
    //////////////////////////////////////////////////////////////////////////
    protected override void CreateItemContainer(string itemContainerName)
    {
        // when not draggable to use normal item container
        if (!m_ItemContainerIsDraggable)
        {
            base.CreateItemContainer(itemContainerName);
            return;
        }

        // create item container
        GameObject itemContainerObj = new GameObject(itemContainerName);

        // add draggable collider script to this object when the item container is draggable
        LunchBoxDraggableItemContainer itemContainer = null;
        itemContainer = itemContainerObj.AddComponent<LunchBoxDraggableItemContainer>();

        // Copies the controller's drag, touch and out-of-bounds settings onto each new container
        // so it behaves like the base draggable containers.
        itemContainer.m_IsVertical = m_IsVertical;
        itemContainer.m_DragDeltaTolerance = m_ItemDragDeltaTolerance;
        itemContainer.ScrollController = this;
        itemContainer.ItemContainersManager = m_ItemContainersManager;
        itemContainer.TouchPriority = m_TouchPriority;
        itemContainer.m_AutoDestroy = m_AutoDestroyDraggableItemContainer;
        itemContainer.m_HandleTouchesOutOfBounds = m_HandleTouchesOutOfBounds;

        // add this item container to the scroll item controller's items list
        GameObject scrollObject = (m_ItemContainersManager != null) ? m_ItemContainersManager.gameObject : this.gameObject;
        // Parented under the containers manager when there is one, otherwise under this
        // controller, with the transform reset so layout comes only from the scroll.
        itemContainerObj.transform.parent = scrollObject.transform;
        itemContainerObj.transform.localPosition = Vector3.zero;
        itemContainerObj.transform.localEulerAngles = Vector3.zero;
        itemContainerObj.transform.localScale = Vector3.one;
        
        // The collider is added after parenting and reset, with default size; the touch system
        // needs it to hit the container.
        itemContainerObj.AddComponent<BoxCollider>();

        m_ItemContainers.Add(itemContainerObj);
    }

    //////////////////////////////////////////////////////////////////////////
    // InitBehaviour() - initialises the scroll behaviour for this controller
    //////////////////////////////////////////////////////////////////////////
    protected override void InitBehaviour()
    {
        switch (m_ScrollBehaviourType)
        {
            case eScrollBehaviour.STANDARD:
                m_ScrollBehaviour = new ScrollBehaviour(this);
                break;

            case eScrollBehaviour.MOMENTUM:
                // MOMENTUM uses the custom momentum behaviour here instead of the base one.
                m_ScrollBehaviour = new CustomMomentumScrollBehaviour(this);
                break;

            case eScrollBehaviour.ONESLIDE:
                m_ScrollBehaviour = new OneSlideScrollBehaviour(this);
                break;

            case eScrollBehaviour.CUSTOM:
                // CUSTOM expects a behaviour set before this runs; when none is set, none is
                // created.
                if (m_ScrollBehaviour != null)
                {
                    m_ScrollBehaviour.Initialize(this);
                }
                break;
        }
    }
}
