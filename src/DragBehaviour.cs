/*
 * Moves the touch controller's object with the finger, keeping the grab offset and honouring an
 * axis lock.
 */
using UnityEngine;

public class DragBehaviour : TouchBehaviour 
{
    protected bool m_IsDraggable = true;

    public DragBehaviour(TouchController touchController) :
        base(touchController)
    {
    }

    #region Properties

    public bool IsDraggable
    {
        get { return m_IsDraggable; }
        set { m_IsDraggable = value; }
    }
    #endregion

    #region Event handler methods
    public override bool OnTouchBegan(TouchEvent evt)
    {
        Vector3 touchWorldPosition = GetWorldPosition(evt.position);

        // Offset from the touch point to the object, using the object's own z, so the object keeps
        // its grab point instead of jumping under the finger.
        m_DraggingOffset = m_TouchController.transform.position - 
                           new Vector3(touchWorldPosition.x,
                                       touchWorldPosition.y,
                                       m_TouchController.transform.position.z);
        return base.OnTouchBegan(evt);
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        //If there's been no movement then ignore this callback
        if (evt.deltaTime <= 0)
            return;

		// Events with no elapsed time return before this, so base.OnTouchMoved is skipped for them
		// too.
		Vector3 touchWorldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0f));

		//Perform dragging logic 
		if (m_IsDraggable)
		{
			// E.g. an object at (5,3) grabbed at (4,1) gives offset (1,2); a finger at (10,1)
			// moves it to (11,3), and X_ONLY keeps y at its current value.
			Vector3 targetPosition = new Vector3(touchWorldPosition.x, touchWorldPosition.y, m_TouchController.transform.position.z) + m_DraggingOffset;

			//Check if there is a locked axis
			if (m_LockAxis == eAxis.X_ONLY)
			{
				targetPosition.y = m_TouchController.transform.position.y;	
			}
			else if (m_LockAxis == eAxis.Y_ONLY)
			{
				targetPosition.x = m_TouchController.transform.position.x;	
			}

			m_TouchController.transform.position = targetPosition;
		}

        base.OnTouchMoved(evt);
    }
    #endregion
}
