/*
 * Drives the cutout tool through three states: it is dragged to the fruit's cutout anchor, returns
 * to its idle anchor, then goes inactive. Each write to MovementState reapplies that state's
 * behaviour at once. A HitTarget drag event from the touch controller ends the drag phase, and
 * arrival at an anchor ends the return phase. Each transition is reported to observers as an
 * eTouchControllerEvent. Init and the TouchController must be set before Reset, because the drag
 * setup reads both the cutout anchor and the touch behaviour.
 */
using UnityEngine;

public class CutAndCutoutMovementController : MovementController
{
	public enum eMovementState
	{
		IDLE = 0,
		DRAG_TO_CUTOUT_ANCHOR = 1,
		MOVE_BACK_TO_INITIAL_ANCHOR = 2
	}

	public enum eTouchControllerEvent
	{
		DRAGGED_TO_CUTOUT_ANCHOR = 0,
		MOVED_BACK_TO_INITIAL_ANCHOR = 1
	}

	private const float HIT_TARGET_THRESHOLD = 0.8f;

	private eMovementState m_MovementState;

	private Transform m_CutoutAnchor;

	private Transform m_IdleAnchor;

	public eMovementState MovementState
	{
		get
		{
			return m_MovementState;
		}
		// Even writing the same state again reruns its setup, so Reset can restart a drag in
		// progress.
		set
		{
			m_MovementState = value;
			UpdateMovementState();
		}
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		// Only drag events coming from a touch controller are handled; everything else goes only
		// to the base class.
		if (subject is TouchController && args is DragLimitedBehaviour.eDragEvent)
		{
			switch ((DragLimitedBehaviour.eDragEvent)args)
			{
			case DragLimitedBehaviour.eDragEvent.HitTarget:
				OnTargetHit();
				break;
			}
		}
	}

	public virtual void Init(BoxCollider cutoutAnchor, Transform idleAnchor)
	{
		m_CutoutAnchor = cutoutAnchor.transform;
		m_IdleAnchor = idleAnchor;
	}

	public virtual void Reset()
	{
		MovementState = eMovementState.DRAG_TO_CUTOUT_ANCHOR;
	}

	protected override void OnMovedToAnchor(GameObject ingredientObject)
	{
		// Arrival is acted on only during the return phase; anchor moves in other states go
		// straight to the base handler.
		switch (m_MovementState)
		{
		case eMovementState.MOVE_BACK_TO_INITIAL_ANCHOR:
			OnMovedBackToInitialAnchor();
			break;
		}
		base.OnMovedToAnchor(ingredientObject);
	}

	protected virtual void UpdateMovementState()
	{
		switch (m_MovementState)
		{
		case eMovementState.IDLE:
			SetIdleBehaviour();
			break;
		case eMovementState.DRAG_TO_CUTOUT_ANCHOR:
			SetDragToCutoutAnchorBehaviour();
			break;
		case eMovementState.MOVE_BACK_TO_INITIAL_ANCHOR:
			SetMoveBackToInitialAnchorBehaviour();
			break;
		}
	}

	private void OnDraggedToCutoutAnchor()
	{
		// Observers are told before the state changes, so they react while the tool is still in
		// the drag state.
		NotifyObservers(eTouchControllerEvent.DRAGGED_TO_CUTOUT_ANCHOR);
		MovementState = eMovementState.MOVE_BACK_TO_INITIAL_ANCHOR;
	}

	private void OnMovedBackToInitialAnchor()
	{
		NotifyObservers(eTouchControllerEvent.MOVED_BACK_TO_INITIAL_ANCHOR);
		MovementState = eMovementState.IDLE;
	}

	private void OnTargetHit()
	{
		switch (m_MovementState)
		{
		case eMovementState.DRAG_TO_CUTOUT_ANCHOR:
			OnDraggedToCutoutAnchor();
			break;
		}
	}

	private void SetIdleBehaviour()
	{
		base.IsActive = false;
	}

	private void SetDragToCutoutAnchorBehaviour()
	{
		base.IsActive = true;
		m_TouchController.TouchBehaviourType = TouchController.eTouchBehaviour.DragLimited;
		// The cast depends on the DragLimited type being set on the line above.
		DragLimitedBehaviour dragLimitedBehaviour = (DragLimitedBehaviour)TouchController.TouchBehaviour;
		// The drag counts as a hit once it reaches this fraction of the path to the target.
		dragLimitedBehaviour.HitTargetThreshold = HIT_TARGET_THRESHOLD;
		dragLimitedBehaviour.IsDraggable = true;
		dragLimitedBehaviour.Angle = 180f;
		dragLimitedBehaviour.HitOnLeaveAngle = true;
		dragLimitedBehaviour.TargetPosition = m_CutoutAnchor.position;
	}

	private void SetMoveBackToInitialAnchorBehaviour()
	{
		// The return is an automatic move rather than a drag.
		MoveToAnchor(m_IdleAnchor.position, false);
	}
}
