/*
 * Specializes a dipping controller for a reveal tool. The tool moves so that its tip anchor,
 * rather than its pivot, lands at an offset below the bowl, and it reports dip-in and dip-out
 * states to observers. DippingEnabled starts or stops the hint animation. When it is false, the
 * move to the drop anchor is replaced by a return to idle and a restart of inactivity tracking.
 * Touch phases can be forwarded in from outside while the saved initial position and angles are
 * kept intact.
 */
using UnityEngine;

public class RevealToolDippingController : DippingController
{
	static readonly Vector3 BOWL_OFFSET_TO_BOTTOM = new Vector3(0, -45, 0);

	[SerializeField]
	protected Transform m_ToolTipAnchor = null;

	protected bool m_DippingEnabled = false;
	public bool DippingEnabled
	{
		get { return m_DippingEnabled;}
		set 
		{ 
			m_DippingEnabled = value; 
			if(m_DippingEnabled)
			{
				StartHint();
			}
			else
			{
				StopHint();
			}
		}
	}

	[SerializeField]
	protected Vector3 m_BowlOffsetToBottom = BOWL_OFFSET_TO_BOTTOM;

	public void ReparentHintTransform(Transform newParent, Vector3 newPosition)
	{
		if(m_Hint != null)
		{
			m_Hint.transform.parent = newParent;
			m_Hint.transform.position = newPosition;
			m_Hint.transform.localEulerAngles = Vector3.zero;
			m_Hint.transform.localScale = Vector3.one;
		}
	}

	public void StartHint()
	{
		if(m_Hint != null)
		{
			m_Hint.StartAnimation();
		}
	}

	public void StopHint()
	{
		if(m_Hint != null)
		{
			m_Hint.StopAnimation();
		}
	}

	public void SetInitialValues(Transform initTransform)
	{
		if(initTransform != null)
		{
			// Position is copied in world space, but the angles are copied as local Euler angles.
			InitialPosition = initTransform.position;
			m_InitialAngles = initTransform.localEulerAngles;
		}
	}

	protected override void DipIn()
	{		
		NotifyObservers(eDippingState.DIP_IN);
		// Example: bowl at (0, 100, 0) plus the (0, -45, 0) offset gives (0, 55, 0). With the
		// object at (0, 200, 0) and its tip at (0, 180, 0), adding (0, 20, 0) gives a target of
		// (0, 75, 0), so the tip ends at 55.
		m_TargetPosition = m_Bowl.transform.position + m_BowlOffsetToBottom;
		if(m_ToolTipAnchor != null)
		{
			m_TargetPosition += m_ObjectTransform.position - m_ToolTipAnchor.position;
		}
		float distance = Vector3.Distance(m_ObjectTransform.position, m_TargetPosition);
		// Duration scales with distance. With m_AnimationTime 1, m_AnimationSpeed 100 and a
		// distance of 50, the move takes 0.5 seconds.
		float totalTime = m_AnimationTime * distance / m_AnimationSpeed;
		m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, m_TargetPosition, m_DippingAngle, m_ObjectTransform.localScale,
																		totalTime, InterpolationAnimation.EaseInOutType.Quad, OnDipInCompleted, true);
		// The target is computed from world positions, so the animation must run in world space.
		m_CurrentAnimation._IsLocal = false;
		m_CurrentAnimation.StartAnimation();
	}

	protected override void OnDipOutCompleted (GameObject dippedObject)
	{
		NotifyObservers(eDippingState.DIP_OUT);
		base.OnDipOutCompleted (dippedObject);
	}

	protected override void MoveToDropAnchor()
	{
		if(DippingEnabled)
		{
			base.MoveToDropAnchor ();
		}
		else
		{
			NotifyObservers(eDippingEvent.BACK_TO_IDLE);
			// Passing null rather than a state leaves the choice of the next state to the base
			// implementation.
			UpdateToNextState(null);
			//restart inactivity
			InactivityManager.Instance.StartInactivityObject();
		}
	}

	protected override void OnDippingSequenceCompleted()
	{
		UpdateToNextState (eDippingState.IDLE);
		NotifyObservers (eDippingEvent.DIP_SEQUENCE_COMPLETED);
		// The end sound is optional; when none is assigned, only the state change and notification
		// happen.
		if (null != m_SequenceEndedSFX)
		{
			AudioManager.Instance.PlaySFX (m_SequenceEndedSFX);
		}
	}

	public void HandleTouchEvent(TouchPhase touchPhase)
	{
		//save initial transform values to restore it after handling touch event in TouchableComponent
		Vector3 original_position = m_InitialPosition;
		Vector3 original_angles = m_InitialAngles;

		switch (touchPhase)
		{
		case TouchPhase.Began:
			OnValidTouchBegan();
			break;
		case TouchPhase.Moved:
			OnMoved();
			break;
		case TouchPhase.Ended:
		// A cancelled touch is handled the same way as a finished one.
		case TouchPhase.Canceled:
			OnTouchEnd();
			break;
		}

		//restore it
		m_InitialPosition = original_position;
		m_InitialAngles = original_angles;
	}

}
