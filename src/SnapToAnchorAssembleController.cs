using UnityEngine;

/// <summary>
/// Scoring. Class intended for vertical drag assemblings, that snaps to the final position when close to it.
/// Note currently is not compatible with the other non-assembling behaviours.
/// </summary>
public class SnapToAnchorAssembleController : AssembleController
{
    #region members

    /// <summary>
    /// Previous position is the previous touch position.
    /// </summary>
    private Vector3 m_PreviousTouchPosition = Vector3.zero;

    #endregion
    #region methods overriden

    // <summary>
    // Method triggered when the assembling starts.
    // </summary>
    protected override void StartAssembling()
    {
        // Only notifies observers. The base start behaviour is skipped because this controller
        // moves the layer itself.
        NotifyObservers(eAssemblingEvent.ASSEMBLING);
    }

    /// <summary>
    /// Callback called from the UIEventListener when a touch began in the ingredient area.
    /// </summary>
    /// <param name="position">Position of the touch in world coordinates.</param>
    protected override void OnTouchBegan(Vector3 position)
    {
        base.OnTouchBegan(position);
        m_PreviousTouchPosition = position;
    }

    /// <summary>
    /// Callback called from UIEventListener when touch moved over iod.
    /// </summary>
    /// <param name="position">Position of the touch moved to in world coordinates.</param>
    protected override void OnTouchMoved(Vector3 position)
    {
        if (m_MoveType == AssembleController.eMoveType.DRAG && m_IsAssembled == false)
        {
            // Only vertical movement counts. Movement against the configured direction is zeroed,
            // so the layer never moves backwards.
            float diff = (position - m_PreviousTouchPosition).y;
            
            if (m_MoveDirection == AssembleController.eMoveDirection.DOWN && diff > 0)
            {
                diff = 0;
            }
            else if (m_MoveDirection == AssembleController.eMoveDirection.UP && diff < 0)
            {
                diff = 0;
            }

            if (m_IsAssembling == false)
            {
                m_IsAssembling = true;
                StartAssembling();
            }

            //we can't use diff because it's not true. the object has moved because the whole messages picks it up
            float posYAssembled = m_TopLayerAssembledAnchor.transform.position.y;
            // The layer moves by the drag distance, toward the assembled anchor in the
            // configured direction.
            float currentYPos = this.transform.position.y + diff;

            // Snaps into place once the layer is within m_DragSnapThreshold of the assembled
            // anchor.
            bool assembled = (m_MoveDirection == AssembleController.eMoveDirection.DOWN && currentYPos <= (posYAssembled + m_DragSnapThreshold)) ||
                (m_MoveDirection == AssembleController.eMoveDirection.UP && currentYPos >= (posYAssembled - m_DragSnapThreshold));

            if (assembled)
            {   
                SetPositionY(posYAssembled);
                OnAssemblingCompleted();
            }
            else
            {
                float posYSeparated = m_TopLayerSeparatedAnchor.transform.position.y;

                // Prevents the object from going past the separated anchor on bigger screens
                bool isPosYGreater = (m_MoveDirection == AssembleController.eMoveDirection.DOWN && currentYPos > posYSeparated) ||
                                     (m_MoveDirection == AssembleController.eMoveDirection.UP && currentYPos < posYSeparated);
                // Movement that would pass the separated anchor is dropped, but the update is
                // still reported.
                if (!isPosYGreater)
                {
                    SetPositionY(currentYPos);
                }

                OnAssemblingUpdate();
            }

            // Stored so the next move is measured against this touch, not the first one.
            m_PreviousTouchPosition = position;
        }
    }

    #endregion
}
