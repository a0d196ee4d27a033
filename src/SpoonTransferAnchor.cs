/*
 * Base for a spot in a receiving bowl: a box collider marks where a dragged tool is accepted,
 * transforms give transfer and bottom positions, and subclasses override empty start and end
 * hooks.
 */
using UnityEngine;
public abstract class SpoonTransferAnchor : MonoBehaviour
{
    public BoxCollider m_DraggingZone;
    public Transform m_TransferAnchor;
    public Transform m_BottomAnchor;
    public virtual bool IsToolInDraggingZone(Vector3 toolPosition)
    {
        // z is replaced by the zone's own z, so only x and y decide the hit.
        toolPosition = new Vector3(toolPosition.x, toolPosition.y, this.m_DraggingZone.transform.position.z);
        return this.m_DraggingZone.bounds.Contains(toolPosition);
    }

    public virtual void OnDraggingZoneReached()
    {
        this.m_DraggingZone.enabled = false;
    }

    public virtual void OnTransferStarted()
    {
    }

    public virtual void OnTransferCompleted()
    {
    }
}
