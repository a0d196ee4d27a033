/*
 * Runs a spoon through a repeating cycle of scooping, dragging and transferring ingredients, built
 * as a state machine over eObjectState. Init stores the receiver and registers this object as an
 * observer of the spoon and of its transfer animation, so it must run before Begin. Begin records
 * the spoon's start pose and moves from NONE to SCOOP_INGREDIENTS. Touch notifications move the
 * spoon to DRAGGED, and reaching the receiver's dragging zone sends it to the container anchor,
 * where ADD_INGREDIENTS runs the transfer animation and reports its start and end to the receiver.
 * After each animation sequence the spoon is tweened back to its start pose, and the cycle goes on
 * while the receiver still has unfilled recipients; otherwise it ends in EXIT, or in NONE when
 * m_IsMarkedAsHiding is set.
 */
using UnityEngine;
using System.Collections;


public class BowlAndSpoon : Bowl
{
    #region Constants

    /// <summary>
    /// Added to the spoon's z when a touch begins, so the grabbed spoon's depth shifts by 20 units
    /// in the negative z direction.
    /// </summary>
    public const float INGREDIENT_POSITIONER_DEPTH_OFFSET = -20.0f;
    /// <summary>
    /// Speed, not duration, for the iTween move back to the start anchor, so the time depends on
    /// how far the spoon is.
    /// </summary>
    public const float MOVE_TO_START_VELOCITY = 700.0f;

    /// <summary>
    /// Duration for a move of ANIMATION_DISTANCE units; MoveToContainerAnchor scales it linearly
    /// with the real distance.
    /// </summary>
    protected const float ANIMATION_TIME = 0.30f;
    protected const float ANIMATION_DISTANCE = 400.0f;

    #endregion

    #region Public enums

    /// <summary>
    /// Invoked once when the EXIT state is entered, before SEQUENCE_FINISHED is broadcast.
    /// </summary>
    public delegate void OnAnimationSequenceOver();
    
    /// <summary>
    /// UpdateToNextState gives these states their default successor order. EXIT has no successor
    /// and is only entered by an explicit request from OnSpoonBackToStartAnchor.
    /// </summary>
    public enum eObjectState
    {
        NONE = 0,
        SCOOP_INGREDIENTS,
        IDLE,
        DRAGGED,
        MOVE_BACK_TO_START_ANCHOR,
        MOVE_TO_CONTAINER_ANCHOR,
        ADD_INGREDIENTS,
        EXIT,
    }

    /// <summary>
    /// Broadcast to observers through NotifyObservers as the cycle moves through its states.
    /// </summary>
    public enum eObjectEvent
    {
        SCOOP_INGREDIENTS_START = 0,
        DRAG_BEGAN,
        DRAG_RELEASE_OUTSIDE_TARGET_ZONE,
        DRAG_SUCCESSFUL,
        BACK_TO_IDLE,
        SEQUENCE_FINISHED,
        ADD_INGREDIENTS_START,
    }

    #endregion

    #region Public members

    /// <summary>
    /// Serves as the base time for the distance-scaled move to the container and as the fixed time
    /// for the return tween after each animation sequence.
    /// </summary>
    public float m_AnimationTime = ANIMATION_TIME;	

    public SpoonBowl m_SpoonBowl;
    public BakingTouchableObject m_Spoon;
    public SpoonTransferAnimation m_SpoonTransferAnimation;

    public Vector3 m_AnchorRotation;

    public OnAnimationSequenceOver m_OnAnimationOver;
    public HintAnimation m_HintAnimation;

    /// <summary>
    /// The getter reports false when there is no spoon. The setter expects m_Spoon to be assigned,
    /// and it starts or stops the hint animation together with the spoon's active flag.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return (m_Spoon != null) ? m_Spoon.IsActive : false;
        }

        set
        {
			m_Spoon.IsActive = value;
            if(m_HintAnimation != null)
            {
                if(value) m_HintAnimation.StartAnimation();
                else m_HintAnimation.StopAnimation();
            }
        }
    }

    #endregion


    #region Protected members

    /// <summary>
    /// Nullable. A null state is left unchanged by UpdateToNextState when no state is passed, and
    /// OnStateChanged ignores it.
    /// </summary>
    protected eObjectState? m_CurrentState = eObjectState.NONE;
    protected ISpoonTransferReceiver m_Receiver;

    /// <summary>
    /// Start pose captured in Begin. Every return tween targets it, and its z is restored before
    /// the post-animation return.
    /// </summary>
    protected Vector3 m_InitialSpoonPosition;
    protected Vector3 m_InitialSpoonAngles;

    /// <summary>
    /// Holds the latest interpolation so the reference can be released in OnDestroy.
    /// </summary>
    protected InterpolationAnimation m_CurrentAnimation;

    #endregion

    #region Init

    /// <summary>
    /// Stops the hint at startup, so it only plays once IsActive is set to true.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if(m_HintAnimation != null)
        {
            m_HintAnimation.StopAnimation();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_SpoonBowl = null;
        m_Spoon = null;
        m_SpoonTransferAnimation = null;
        m_Receiver = null;
        m_CurrentAnimation = null;
        m_HintAnimation = null;
    }

    /// <summary>
    /// Registering as an observer is what routes touch states and scoop events into OnNotify.
    /// </summary>
    public virtual void Init(ISpoonTransferReceiver receiver)
    {
        m_Receiver = receiver;

        m_Spoon.RegisterObserver(this);
        m_SpoonTransferAnimation.RegisterObserver(this);
    }

    #endregion

    #region Updates

    /// <summary>
    /// The pose has to be captured before the first state change, because the scoop sequence's
    /// return tween moves back to it.
    /// </summary>
    public virtual void Begin()
    {
        m_InitialSpoonPosition = m_Spoon.transform.position;
        m_InitialSpoonAngles = m_Spoon.transform.eulerAngles;

        UpdateToNextState();
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        // Only touch states from a BakingTouchableObject and events from SpoonTransferAnimation
        // are handled; any other subject or argument type is ignored.
        if(subject is BakingTouchableObject && args is TouchableComponent.TouchableComponentState)
        {
            switch((TouchableComponent.TouchableComponentState)args)
            {
                case TouchableComponent.TouchableComponentState.TouchBegan:
                    OnValidTouchBegan();
                    break;
                case TouchableComponent.TouchableComponentState.TouchMoved:
                    OnTouchMoved();
                    break;
                case TouchableComponent.TouchableComponentState.TouchEnded:
                    OnTouchEnd();
                    break;
            }
        }
        else if(subject is SpoonTransferAnimation && args is SpoonTransferAnimation.SpoonTransferAnimationEvents)
        {
            switch((SpoonTransferAnimation.SpoonTransferAnimationEvents)args)
            {
                case SpoonTransferAnimation.SpoonTransferAnimationEvents.SCOOP:
                    // Lets the spoon bowl react to the scoop moment; in the base SpoonBowl this
                    // does nothing.
                    m_SpoonBowl.OnScoopAnimation();
                    break;
            }
        }
    }

    /// <summary>
    /// Uses the explicit state when one is given, otherwise the default successor. For example,
    /// IDLE becomes DRAGGED. OnStateChanged fires only when the state really changes, so requesting
    /// the current state does nothing, and EXIT or NONE-like terminal states without a successor
    /// case stay where they are.
    /// </summary>
    protected virtual void UpdateToNextState(eObjectState? nextState = null)
    {
        eObjectState? previousState = m_CurrentState;

        if(nextState != null)
        {
            m_CurrentState = nextState;
        }
        else if(m_CurrentState != null)
        {
            switch((eObjectState)m_CurrentState)
            {
                case eObjectState.NONE:
                    m_CurrentState = eObjectState.SCOOP_INGREDIENTS;
                    break;
                case eObjectState.SCOOP_INGREDIENTS:
                    m_CurrentState = eObjectState.IDLE;
                    break;
                case eObjectState.IDLE:
                    m_CurrentState = eObjectState.DRAGGED;
                    break;
                case eObjectState.DRAGGED:
                    m_CurrentState = eObjectState.MOVE_TO_CONTAINER_ANCHOR;
                    break;
                case eObjectState.MOVE_TO_CONTAINER_ANCHOR:
                    m_CurrentState = eObjectState.ADD_INGREDIENTS;
                    break;
                case eObjectState.ADD_INGREDIENTS:
                    m_CurrentState = eObjectState.MOVE_BACK_TO_START_ANCHOR;
                    break;
                case eObjectState.MOVE_BACK_TO_START_ANCHOR:
                    // Closes the loop, so the cycle starts over with a fresh scoop after each
                    // return.
                    m_CurrentState = eObjectState.SCOOP_INGREDIENTS;
                    break;
            }
        }

        if(m_CurrentState != previousState)
        {
            OnStateChanged();
        }
    }

    /// <summary>
    /// Runs the entry action for the state just entered; states with no case here run no action.
    /// </summary>
    protected virtual void OnStateChanged()
    {
        if(m_CurrentState != null)
        {
            switch((eObjectState)m_CurrentState)
            {
                case eObjectState.NONE:
                    IsActive = false;
                    break;
                case eObjectState.SCOOP_INGREDIENTS:
                    IsActive = false;
                    ScoopIngredients();
                    break;
                // Entering IDLE is the only point at which the spoon becomes touchable, inactivity
                // tracking starts and BACK_TO_IDLE is sent.
                case eObjectState.IDLE:
                    IsActive = true;
                    InactivityManager.Instance.StartInactivityObject();
                    NotifyObservers(eObjectEvent.BACK_TO_IDLE);
                    break;
                case eObjectState.DRAGGED:
                    IsActive = false;
                   break;
                case eObjectState.MOVE_TO_CONTAINER_ANCHOR:
                    MoveToContainerAnchor();
                    break;
                case eObjectState.ADD_INGREDIENTS:
                    AddIngredients();
                    break;
                case eObjectState.MOVE_BACK_TO_START_ANCHOR:
                    MoveBackToStartAnchor();
                    break;
                case eObjectState.EXIT:
                    OnAnimationSequenceCompleted();
                    break;
            }
        }
    }

    /// <summary>
    /// Subscribes to the end of the sequence before starting the scoop, so
    /// OnAnimationSequenceFinished drives the next step. Without a transfer animation, nothing
    /// moves the state on after this.
    /// </summary>
    protected virtual void ScoopIngredients()
    {
        NotifyObservers(eObjectEvent.SCOOP_INGREDIENTS_START);

        if(m_SpoonTransferAnimation != null)
        {
            DisableInactivityAnimation();

            m_SpoonTransferAnimation.m_OnAnimationSequenceEnded += OnAnimationSequenceFinished;
            m_SpoonTransferAnimation.StartScoopAnimation();
        }
    }

    /// <summary>
    /// Duration grows linearly with distance. For example, 200 units takes 0.30 × 200 / 400 = 0.15
    /// s, and 800 units takes 0.6 s. The spoon is also turned to m_AnchorRotation while it moves.
    /// </summary>
    protected virtual void MoveToContainerAnchor()
    {
        Vector3 position = m_Receiver.GetCurrentAnchor().m_TransferAnchor.position;
        float distance = Vector3.Distance(m_Spoon.transform.position, position);

        float time = m_AnimationTime * distance / ANIMATION_DISTANCE; 

        m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_Spoon.gameObject,
                                                                      position,
                                                                      m_AnchorRotation,
                                                                      m_Spoon.transform.localScale,
                                                                      time,
                                                                      InterpolationAnimation.EaseInOutType.Quad,
                                                                      OnMovedToContainerAnchor,
																	  true);
		// Moves in world space, matching the world-space anchor position passed above.
		m_CurrentAnimation._IsLocal = false;
        m_CurrentAnimation.StartAnimation();
    }

    /// <summary>
    /// After the tween, the spoon's z is snapped to the anchor's z, and the state advances to
    /// ADD_INGREDIENTS.
    /// </summary>
    protected virtual void OnMovedToContainerAnchor(GameObject ingredientObject)
    {
        Vector3 position = m_Spoon.transform.position;
        position.z = m_Receiver.GetCurrentAnchor().m_TransferAnchor.position.z;
        m_Spoon.transform.position = position;

        UpdateToNextState();
    }

    /// <summary>
    /// iTween finds the callback by method name on this gameObject, so renaming
    /// OnMovedBackToStartAnchor breaks the cycle.
    /// </summary>
    protected virtual void MoveBackToStartAnchor()
    {
        Hashtable moveBackAnimationHash = new Hashtable();
        moveBackAnimationHash.Add("position", m_InitialSpoonPosition);
        moveBackAnimationHash.Add("easetype", iTween.EaseType.easeInOutQuad);
        moveBackAnimationHash.Add("speed", MOVE_TO_START_VELOCITY);
        moveBackAnimationHash.Add("oncomplete", "OnMovedBackToStartAnchor");
        moveBackAnimationHash.Add("oncompletetarget", this.gameObject);
        
        iTween.MoveTo(m_Spoon.gameObject, moveBackAnimationHash);
    }

    /// <summary>
    /// When hiding, the state is set straight to NONE without running OnStateChanged, so no entry
    /// action runs. Otherwise MOVE_BACK_TO_START_ANCHOR advances to SCOOP_INGREDIENTS, which also
    /// happens after a drag released outside the zone.
    /// </summary>
    protected virtual void OnMovedBackToStartAnchor()
    {
        if(m_IsMarkedAsHiding)
        {
            m_CurrentState = eObjectState.NONE;
        }
        else
        {
            UpdateToNextState();
        }
    }

    /// <summary>
    /// Aims the transfer at the anchor's bottom and subscribes three handlers.
    /// OnAnimationSequenceFinished removes all three, which keeps handlers from piling up over
    /// repeated cycles.
    /// </summary>
    protected virtual void AddIngredients()
    {
        NotifyObservers(eObjectEvent.ADD_INGREDIENTS_START);

        if(m_SpoonTransferAnimation != null)
        {
            DisableInactivityAnimation();

            m_SpoonTransferAnimation.TargetPosition = m_Receiver.GetCurrentAnchor().m_BottomAnchor.position;
            m_SpoonTransferAnimation.m_OnAnimationSequenceEnded += OnAnimationSequenceFinished;
            m_SpoonTransferAnimation.m_OnAddAnimationStarted += OnAddIngredientsAnimationStarted;
            m_SpoonTransferAnimation.m_OnAddAnimationEnded += OnAddIngredientsAnimationEnded;
            m_SpoonTransferAnimation.StartAnimation();
        }
    }

    protected virtual void OnAddIngredientsAnimationStarted()
    {
        m_Receiver.OnTransferStarted();
    }

    /// <summary>
    /// Tells the receiver the transfer is done, then lets the animation move on past its adding
    /// phase.
    /// </summary>
    protected virtual void OnAddIngredientsAnimationEnded()
    {
        m_Receiver.OnTransferCompleted();
        OnIngredientsAdded();
    }

    /// <summary>
    /// Called when either the scoop or the add sequence ends. It unsubscribes, restores the start z
    /// at once, then tweens x, y and angles back over the fixed m_AnimationTime instead of a
    /// distance-scaled time.
    /// </summary>
    protected virtual void OnAnimationSequenceFinished()
    {
        if(m_SpoonTransferAnimation != null)
        {
            m_SpoonTransferAnimation.m_OnAnimationSequenceEnded -= OnAnimationSequenceFinished;
            m_SpoonTransferAnimation.m_OnAddAnimationStarted -= OnAddIngredientsAnimationStarted;
            m_SpoonTransferAnimation.m_OnAddAnimationEnded -= OnAddIngredientsAnimationEnded;
        }


        m_Spoon.transform.position = new Vector3(m_Spoon.transform.position.x, m_Spoon.transform.position.y, m_InitialSpoonPosition.z);

        m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_Spoon.gameObject,
                                                                      m_InitialSpoonPosition,
                                                                      m_InitialSpoonAngles,
                                                                      m_Spoon.transform.localScale,
                                                                      m_AnimationTime,
                                                                      InterpolationAnimation.EaseInOutType.Quad,
                                                                      OnSpoonBackToStartAnchor,
																	  true);
		m_CurrentAnimation._IsLocal = false;
        m_CurrentAnimation.StartAnimation();
    }

    /// <summary>
    /// Marks the adding part as complete before asking the animation to move on, so the next part
    /// can run.
    /// </summary>
    protected virtual void OnIngredientsAdded()
    {
        if(m_SpoonTransferAnimation != null)
        {
            m_SpoonTransferAnimation.IsAddingCompleted = true;
            m_SpoonTransferAnimation.StartNextAnimation();
        }
    }

    /// <summary>
    /// Continues the cycle while any recipient is unfilled. After a scoop, that leads to IDLE;
    /// after an add, to MOVE_BACK_TO_START_ANCHOR. When none is left, the cycle ends in EXIT, or in
    /// NONE when hiding.
    /// </summary>
    protected virtual void OnSpoonBackToStartAnchor(GameObject transitionObject)
    {
        if(m_Receiver.GetNumberOfRecipientsUnfilled() > 0)
        {
            UpdateToNextState();
        }
        else
        {
            UpdateToNextState((m_IsMarkedAsHiding) ? eObjectState.NONE : eObjectState.EXIT);
        }
    }

    /// <summary>
    /// Runs the callback, then the event, then resets to NONE without OnStateChanged. The spoon is
    /// turned off directly instead of through IsActive, so the hint is not touched here.
    /// </summary>
    protected virtual void OnAnimationSequenceCompleted()
    {
        if(m_OnAnimationOver != null)
        {
            m_OnAnimationOver();
        }

        NotifyObservers(eObjectEvent.SEQUENCE_FINISHED);
        m_CurrentState = eObjectState.NONE;

        if(m_Spoon != null)
        {
            m_Spoon.IsActive = false;
        }
    }

    /// <summary>
    /// Stops every inactivity object, pulls the spoon's z by INGREDIENT_POSITIONER_DEPTH_OFFSET and
    /// advances the state; from IDLE that is DRAGGED.
    /// </summary>
    protected virtual void OnValidTouchBegan()
    {
        InactivityManager.Instance.StopAllInactivityObjects();

        m_Spoon.transform.position = new Vector3(m_Spoon.transform.position.x, m_Spoon.transform.position.y, m_Spoon.transform.position.z + INGREDIENT_POSITIONER_DEPTH_OFFSET);

        NotifyObservers(eObjectEvent.DRAG_BEGAN);

        if(m_HintAnimation != null)
        {
            m_HintAnimation.StopAnimation();
        }

        UpdateToNextState();
    }

    /// <summary>
    /// Reaching the zone while dragged tells the anchor, advances to MOVE_TO_CONTAINER_ANCHOR and
    /// cancels all touches, so the rest of the drag no longer reaches this handler as DRAGGED.
    /// </summary>
    protected virtual void OnTouchMoved()
    {
        if((m_CurrentState != null) && (((eObjectState)m_CurrentState) == eObjectState.DRAGGED) && IsInDraggingZone())
        {
            m_Receiver.GetCurrentAnchor().OnDraggingZoneReached();
            DisableInactivityAnimation();
            UpdateToNextState();

            TouchManager.Instance.CancelAllTouches();
        }        
    }

    /// <summary>
    /// A release only counts as a miss while the state is still DRAGGED. A drag that reached the
    /// zone has already left that state in OnTouchMoved.
    /// </summary>
    protected virtual void OnTouchEnd()
    {
        if((m_CurrentState != null) && (((eObjectState)m_CurrentState) == eObjectState.DRAGGED) && !IsInDraggingZone())
        {
            OnDraggedOutsideZone();
        }
    }

    /// <summary>
    /// Any non-null result from the receiver counts as being inside the dragging zone.
    /// </summary>
    protected virtual bool IsInDraggingZone()
    {
        return (m_Receiver.IsToolInDraggingZone(m_Spoon.transform.position) != null);
    }

    /// <summary>
    /// Sends the release event, then forces the return to the start anchor, which is followed by a
    /// new scoop.
    /// </summary>
    protected virtual void OnDraggedOutsideZone()
    {
        NotifyObservers(eObjectEvent.DRAG_RELEASE_OUTSIDE_TARGET_ZONE);
        UpdateToNextState(eObjectState.MOVE_BACK_TO_START_ANCHOR);
    }

    #endregion
}
