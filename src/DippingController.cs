/*
 * Drives a drag-and-dip interaction for one ingredient. Touch events from a touchable child arrive
 * through OnNotify, and a nullable state steps through idle, dragged, move to the bowl, dip in,
 * dip out and move back to the drop point. Each animated state starts an interpolation whose
 * completion callback calls UpdateToNextState, so the sequence advances on its own, and
 * OnStateChanged runs only when the state actually changes. Init must be given a bowl before
 * dragging, because target positions, the dip bottom and the drop test all come from it. Observers
 * hear drag, dip and completion progress as eDippingEvent values.
 */
using UnityEngine;

public class DippingController : SubjectObserver
{

	#region Defines

	public enum eDippingEvent
	{
		DRAG_BEGAN = 0,
		DRAG_RELEASE_OUTSIDE_TARGET_ZONE,
		DRAG_SUCCESSFUL,
		BACK_TO_IDLE,
		SEQUENCE_FINISHED,
		DIP_COMPLETED,
		DIP_SEQUENCE_COMPLETED,
		READY_TO_FINISH
	}

	public enum eDippingState
	{
		NONE = 0,
		IDLE,
		DRAGGED,
		MOVE_TO_DROP_ANCHOR,
		MOVE_TO_CONTAINER_ANCHOR,
		DIP_IN,
		DIP_OUT,
		EXIT
	}

	#endregion

	#region Constants

	/// <summary>
	/// Added to the object's z when a touch begins, so the dragged object rests at a different
	/// depth; the stored resting z is put back after dipping out.
	/// </summary>
	public const float INGREDIENT_POSITIONER_DEPTH_OFFSET = -20f;
	/// <summary>
	/// Drop radius on x and y, used only when the bowl has no dragging zone collider.
	/// </summary>
	public const float TARGET_RADIUS = 200f;

	protected const float ANIMATION_TIME = 0.3f;
	protected const float ANIMATION_SPEED = 300f;

	protected const string DIPPING_SHADER_NAME = "TelraTia/Dipping Clip Height";
	protected const string SPRITE_DEFAULT_SHADER = "AlriLix/UnlitBlendColor";

	#endregion

	#region Protected Fields

	/// <summary>
	/// Move durations scale with distance as m_AnimationTime * distance / m_AnimationSpeed. With
	/// the defaults, a 600-unit move takes 0.3 * 600 / 300 = 0.6 seconds.
	/// </summary>
	[SerializeField]
	protected float m_AnimationTime = ANIMATION_TIME;
	[SerializeField]
	protected float m_AnimationSpeed = ANIMATION_SPEED;

	/// <summary>
	/// A null value stalls the machine: UpdateToNextState without an explicit target leaves it
	/// null, and OnStateChanged ignores it.
	/// </summary>
	protected eDippingState? m_CurrentState = eDippingState.NONE;

	#endregion

	#region Public Fields

	public BakingTouchableObject m_TouchableObject;
	public Vector3 m_DippingAngle = Vector3.zero;
	public bool m_CenterAssetInBowl;
	public bool m_IsMultiComponent;
	public AudioClip m_DippedSFX;
	public AudioClip m_SequenceEndedSFX;

	public HintAnimation m_Hint;

	#endregion

	protected Transform m_BowlAnchor;
	
	protected Vector3 m_InitialPosition;

	protected Vector3 m_InitialAngles;
	protected Vector3 m_TargetPosition;
	protected Bowl m_Bowl;
	protected InterpolationAnimation m_CurrentAnimation;
	protected Transform m_ObjectTransform;

	#region Properties

	/// <summary>
	/// The getter reports false when there is no touchable object. The setter starts or stops the
	/// hint together with enabling or disabling touch.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return (m_TouchableObject != null) ? m_TouchableObject.IsActive : false;
		}
		set
		{
			if(m_Hint != null)
			{
				if(value)
				{
					m_Hint.StartAnimation();
				}
				else
				{
					m_Hint.StopAnimation();
				}
			}
			if(m_TouchableObject != null)
			{
				m_TouchableObject.IsActive = value;
			}
		}
	}

	public BakingTouchableObject TouchableObject
	{
		get
		{
			return m_TouchableObject;
		}
	}

	public eDippingState? CurrentState
	{
		get
		{
			return m_CurrentState;
		}
	}

	/// <summary>
	/// Keeps the moving object's current z instead of the given one, so callers change only x and y
	/// of the return point.
	/// </summary>
	public Vector3 InitialPosition
	{
		set
		{
			m_InitialPosition = value;
			if(m_ObjectTransform != null)
			{
				m_InitialPosition.z = m_ObjectTransform.position.z;
			}
		}
	}

	#endregion

	#region Instance Methods

	/// <summary>
	/// Falls back to the first touchable child and registers for its touch notifications. Without
	/// one, this object's own transform is animated and no touches arrive.
	/// </summary>
	protected virtual void Awake()
	{
		if(m_TouchableObject == null)
		{
			m_TouchableObject = GetComponentInChildren<BakingTouchableObject>();
		}

		if(m_TouchableObject != null)
		{
			m_TouchableObject.RegisterObserver(this);
			m_ObjectTransform = m_TouchableObject.transform;
		}
		else
		{
			m_ObjectTransform = transform;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_Bowl = null;
		m_CurrentAnimation = null;
		m_BowlAnchor = null;
		m_TouchableObject = null;
		m_ObjectTransform = null;
		m_Hint = null;
	}

	/// <summary>
	/// Resets to NONE and then advances once, which enters IDLE and enables touch and the hint.
	/// </summary>
	public virtual void Init(Bowl bowl)
	{
		m_Bowl = bowl;
		m_BowlAnchor = bowl.m_AddIngredientAnchor;
		m_CurrentState = eDippingState.NONE;
		UpdateToNextState();
	}

	/// <summary>
	/// Aborts interaction when the step changes: a drag is cancelled, a move toward the bowl is
	/// stopped without its callback, and an idle object is deactivated. Dips and the return move
	/// are left to finish.
	/// </summary>
	public virtual void OnStepChange()
	{
		if(m_CurrentState != null)
		{
			switch(m_CurrentState.Value)
			{
			case eDippingState.DRAGGED:
				TouchManager.Instance.CancelAllTouches();
				// Assigning the state directly skips OnStateChanged, so no entry action runs.
				m_CurrentState = eDippingState.NONE;
				break;
			case eDippingState.MOVE_TO_CONTAINER_ANCHOR:
				m_CurrentState = eDippingState.NONE;
				StopInterpolationAnimation();
				break;
			case eDippingState.NONE:
			case eDippingState.IDLE:
				if(m_TouchableObject != null)
				{
					m_TouchableObject.IsActive = false;
				}
				break;
			}
		}
	}

	public virtual bool IsReadyToExit()
	{
		// True only while nothing is dragged or animating.
		return (m_CurrentState == eDippingState.IDLE || m_CurrentState == eDippingState.NONE);
	}

	public virtual void Reset()
	{

	}

	#endregion

	#region Observer Methods

	public override void OnNotify(ISubject subject, object args)
	{
		// A disabled component ignores notifications entirely, including the base handling.
		if(enabled)
		{
			base.OnNotify(subject, args);

			if(subject is BakingTouchableObject && args is TouchableComponent.TouchableComponentState)
			{
				switch ((TouchableComponent.TouchableComponentState)args)
				{
				case TouchableComponent.TouchableComponentState.TouchBegan:
					OnValidTouchBegan();
					break;
				case TouchableComponent.TouchableComponentState.TouchMoved:
					OnMoved();
					break;
				case TouchableComponent.TouchableComponentState.TouchEnded:
					OnTouchEnd();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reaching the zone mid-drag completes the drop at once and cancels the touch. A later touch
	/// end then finds the state is no longer DRAGGED and does nothing.
	/// </summary>
	protected virtual void OnMoved()
	{
		if(IsInDraggingZone())
		{
			if(m_CurrentState == eDippingState.DRAGGED)
			{
				OnDraggedInsideZone();
				TouchManager.Instance.CancelAllTouches();
			}
		}
	}

	/// <summary>
	/// A release inside the zone continues to the bowl. A release outside sends the object straight
	/// back to its start point.
	/// </summary>
	protected virtual void OnTouchEnd()
	{
		if(m_CurrentState == eDippingState.DRAGGED)
		{
			if(IsInDraggingZone())
			{
				OnDraggedInsideZone();
			}
			else
			{
				OnDraggedOutsideZone();
			}
		}
	}

	#endregion

	#region State Machine

	/// <summary>
	/// Clears the completion delegate first, so the stopped animation cannot call back into the
	/// state machine.
	/// </summary>
	protected virtual void StopInterpolationAnimation()
	{
		if(m_CurrentAnimation != null)
		{
			m_CurrentAnimation.m_InterpolationCompleteDelegate = null;
			m_CurrentAnimation.StopAnimation(true);
			m_CurrentAnimation = null;
		}
	}

	/// <summary>
	/// An explicit nextState wins. Otherwise the fixed cycle is NONE, IDLE, DRAGGED,
	/// MOVE_TO_CONTAINER_ANCHOR, DIP_IN, DIP_OUT, MOVE_TO_DROP_ANCHOR and then back to IDLE. EXIT
	/// has no successor, and entering the state it is already in triggers nothing.
	/// </summary>
	protected virtual void UpdateToNextState(eDippingState? nextState = null)
	{
		eDippingState? previousState = m_CurrentState;
		if(nextState != null)
		{
			m_CurrentState = nextState;
		}
		else if(m_CurrentState != null)
		{
			switch(m_CurrentState.Value)
			{
			case eDippingState.NONE:
				m_CurrentState = eDippingState.IDLE;
				break;
			case eDippingState.IDLE:
				m_CurrentState = eDippingState.DRAGGED;
				break;
			case eDippingState.DRAGGED:
				m_CurrentState = eDippingState.MOVE_TO_CONTAINER_ANCHOR;
				break;
			case eDippingState.MOVE_TO_CONTAINER_ANCHOR:
				m_CurrentState = eDippingState.DIP_IN;
				break;
			case eDippingState.DIP_IN:
				m_CurrentState = eDippingState.DIP_OUT;
				break;
			case eDippingState.DIP_OUT:
				m_CurrentState = eDippingState.MOVE_TO_DROP_ANCHOR;
				break;
			case eDippingState.MOVE_TO_DROP_ANCHOR:
				m_CurrentState = eDippingState.IDLE;
				break;
			}
		}

		if(previousState != m_CurrentState)
		{
			OnStateChanged(previousState);
		}
	}

	/// <summary>
	/// Runs the entry action of the new state. EXIT drops straight back to NONE without another
	/// change notification.
	/// </summary>
	protected virtual void OnStateChanged(eDippingState? previousState)
	{
		if(m_CurrentState != null)
		{
			switch(m_CurrentState.Value)
			{
			case eDippingState.NONE:
				IsActive = false;
				break;
			case eDippingState.IDLE:
				IsActive = true;
				break;
			case eDippingState.DRAGGED:
				IsActive = false;
				break;
			case eDippingState.MOVE_TO_CONTAINER_ANCHOR:
				MoveToContainerAnchor();
				break;
			case eDippingState.MOVE_TO_DROP_ANCHOR:
				MoveToDropAnchor();
				break;
			case eDippingState.DIP_IN:
				DipIn();
				break;
			case eDippingState.DIP_OUT:
				DipOut();
				break;
			case eDippingState.EXIT:
				OnAnimationSequenceCompleted();
				break;
			}
		}
	}

	#endregion

	#region Action Requests

	protected virtual void OnDraggedInsideZone()
	{
		NotifyObservers(eDippingEvent.DRAG_SUCCESSFUL);
		UpdateToNextState();
	}

	protected virtual void OnDraggedOutsideZone()
	{
		NotifyObservers(eDippingEvent.DRAG_RELEASE_OUTSIDE_TARGET_ZONE);
		UpdateToNextState(eDippingState.MOVE_TO_DROP_ANCHOR);
	}

	#endregion

	#region Action Callbacks

	/// <summary>
	/// Travels to the bowl target fixed in OnValidTouchBegan, turning to the dipping angle and
	/// keeping the current scale.
	/// </summary>
	protected virtual void MoveToContainerAnchor()
	{
		float distance = Vector3.Distance(m_ObjectTransform.position, m_TargetPosition);
		float time = m_AnimationTime * distance / m_AnimationSpeed;
		m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, m_TargetPosition, m_DippingAngle, m_ObjectTransform.localScale, time, InterpolationAnimation.EaseInOutType.Quad, OnMovedToContainerAnchor, true);
		m_CurrentAnimation._IsLocal = false;
		m_CurrentAnimation.StartAnimation();
	}

	protected virtual void OnMovedToContainerAnchor(GameObject touchableObject)
	{
		UpdateToNextState();
	}

	protected virtual void MoveToDropAnchor()
	{
		float distance = Vector3.Distance(m_ObjectTransform.position, m_InitialPosition);
		float time = m_AnimationTime * distance / m_AnimationSpeed;
		m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, m_InitialPosition, m_InitialAngles, m_ObjectTransform.localScale, time, InterpolationAnimation.EaseInOutType.Quad, OnMovedToDropAnchor, true);
		m_CurrentAnimation._IsLocal = false;
		m_CurrentAnimation.StartAnimation();
	}

	/// <summary>
	/// Snaps to the stored point, then branches. A hiding item goes quiet in NONE without an entry
	/// action. A dipped item completes the sequence. Otherwise touch is re-enabled, the state
	/// returns to IDLE and the inactivity timer restarts. This object needs a RecipeItem that also
	/// implements IDippable.
	/// </summary>
	protected virtual void OnMovedToDropAnchor(GameObject movingObject)
	{
		m_ObjectTransform.position = m_InitialPosition;
		if(GetComponent<RecipeItem>().MarkedAsHiding)
		{
			m_CurrentState = eDippingState.NONE;
		}
		else if((GetComponent<RecipeItem>() as IDippable).IsDipped())
		{
			OnDippingSequenceCompleted();
		}
		else
		{
			if(m_TouchableObject != null)
			{
				m_TouchableObject.IsActive = true;
			}
			NotifyObservers(eDippingEvent.BACK_TO_IDLE);
			UpdateToNextState();
			InactivityManager.Instance.StartInactivityObject();
		}
	}

	/// <summary>
	/// Entering NONE deactivates touch and stops the hint before observers hear of completion.
	/// </summary>
	protected virtual void OnDippingSequenceCompleted()
	{
		UpdateToNextState(eDippingState.NONE);

		NotifyObservers(eDippingEvent.DIP_SEQUENCE_COMPLETED);

		if(null != m_SequenceEndedSFX)
		{
			AudioManager.Instance.PlaySFX(m_SequenceEndedSFX);
		}
	}

	/// <summary>
	/// Sets depth to the bowl anchor's z before descending to the bowl content's bottom, so the
	/// whole descent runs at that depth.
	/// </summary>
	protected virtual void DipIn()
	{
		m_ObjectTransform.position = new Vector3(m_ObjectTransform.position.x, m_ObjectTransform.position.y, m_BowlAnchor.transform.position.z);
		m_TargetPosition = m_Bowl.BowlContentController.GetBottomPosition();
		float distance = Vector3.Distance(m_ObjectTransform.position, m_TargetPosition);
		float time = m_AnimationTime * distance / m_AnimationSpeed;
		m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, m_TargetPosition, m_DippingAngle, m_ObjectTransform.localScale, time, InterpolationAnimation.EaseInOutType.Quad, OnDipInCompleted, true);
		m_CurrentAnimation._IsLocal = false;
		m_CurrentAnimation.StartAnimation();
	}

	protected virtual void OnDipInCompleted(GameObject dippedObject)
	{
		NotifyObservers(eDippingEvent.DIP_COMPLETED);
		UpdateToNextState();

		if(null != m_DippedSFX)
		{
			AudioManager.Instance.PlaySFX(m_DippedSFX);
		}
	}

	protected virtual void DipOut()
	{
		// Rises back to the bowl anchor, still at the dipping angle.
		m_TargetPosition = m_BowlAnchor.position;
		float distance = Vector3.Distance(m_ObjectTransform.position, m_TargetPosition);
		float time = m_AnimationTime * distance / m_AnimationSpeed;
		m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, m_TargetPosition, m_DippingAngle, m_ObjectTransform.localScale, time, InterpolationAnimation.EaseInOutType.Quad, OnDipOutCompleted, true);
		m_CurrentAnimation._IsLocal = false;
		m_CurrentAnimation.StartAnimation();
	}

	protected virtual void OnDipOutCompleted(GameObject dippedObject)
	{
		// Restores the resting z that was replaced during the dip.
		m_ObjectTransform.position = new Vector3(m_ObjectTransform.position.x, m_ObjectTransform.position.y, m_InitialPosition.z);

		UpdateToNextState();
	}

	/// <summary>
	/// Multi-component items animate back to the start and let OnTransitionEnded pick the state.
	/// Other items go straight to NONE if hiding, or to EXIT otherwise.
	/// </summary>
	protected virtual void OnAnimationSequenceFinished()
	{
		if(m_IsMultiComponent)
		{
			m_ObjectTransform.position = new Vector3(m_ObjectTransform.position.x, m_ObjectTransform.position.y, m_InitialPosition.z);
			m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, m_InitialPosition, m_InitialAngles, m_ObjectTransform.localScale, m_AnimationTime, InterpolationAnimation.EaseInOutType.Quad, OnTransitionEnded, true);
			m_CurrentAnimation._IsLocal = false;
			m_CurrentAnimation.StartAnimation();
		}
		else
		{
			UpdateToNextState(GetComponent<RecipeItem>().MarkedAsHiding ? eDippingState.NONE : eDippingState.EXIT);
		}
	}

	protected virtual void OnTransitionEnded(GameObject transitionObject)
	{
		if(GetComponent<RecipeItem>().MarkedAsHiding)
		{
			UpdateToNextState(eDippingState.NONE);
		}
		else
		{
			// Advances from whatever the current state is, following the normal cycle.
			UpdateToNextState();
		}
	}

	protected virtual void OnAnimationSequenceCompleted()
	{
		m_CurrentState = eDippingState.NONE;
	}

	/// <summary>
	/// Records the rest position and angles for the return trip and offsets the object's depth. It
	/// also fixes the bowl target at the dragged depth, taking x from the current bowl content when
	/// m_CenterAssetInBowl is set. It then advances, which from IDLE enters DRAGGED.
	/// </summary>
	protected virtual void OnValidTouchBegan()
	{
		InactivityManager.Instance.StopAllInactivityObjects();
		m_InitialPosition = m_ObjectTransform.position;
		m_InitialAngles = m_ObjectTransform.eulerAngles;
		m_ObjectTransform.position = new Vector3(m_ObjectTransform.position.x, m_ObjectTransform.position.y, m_InitialPosition.z + INGREDIENT_POSITIONER_DEPTH_OFFSET);

		if(m_BowlAnchor != null)
		{
			m_TargetPosition = new Vector3(m_BowlAnchor.transform.position.x, m_BowlAnchor.transform.position.y, m_ObjectTransform.position.z);
			if(m_CenterAssetInBowl)
			{
				m_TargetPosition.x = m_Bowl.BowlContentController.CurrentBowlContent.transform.position.x;
			}
		}

		if(m_Hint != null)
		{
			m_Hint.StopAnimation();
		}

		NotifyObservers(eDippingEvent.DRAG_BEGAN);

		UpdateToNextState();
	}

	#endregion

	/// <summary>
	/// Compares only x and y. Without a zone collider the object must lie within TARGET_RADIUS of
	/// the target, so 150 units passes and 250 fails. With a collider, the point is tested at the
	/// collider's center depth so z never excludes it. Without a bowl, the result is false.
	/// </summary>
	protected virtual bool IsInDraggingZone()
	{
		Vector2 positionOnScreen = new Vector2(m_ObjectTransform.position.x, m_ObjectTransform.position.y);
		Vector2 targetPositionOnScreen = new Vector2(m_TargetPosition.x, m_TargetPosition.y);

		if(m_Bowl != null)
		{
			if(m_Bowl.m_DraggingZone == null)
			{
				return (Vector2.Distance(positionOnScreen, targetPositionOnScreen) <= TARGET_RADIUS);
			}
			else
			{
				Vector3 targetPosition = new Vector3(positionOnScreen.x, positionOnScreen.y, m_Bowl.m_DraggingZone.bounds.center.z);
				return m_Bowl.m_DraggingZone.bounds.Contains(targetPosition);
			}
		}
		return false;
	}
}
