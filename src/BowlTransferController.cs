using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on a bowl taking part in a bowl transfer. The giving bowl (initialised with a destination)
/// is dragged onto the destination, moves to the destination's transfer anchor, then pours when
/// the device is tilted (its DynamicMixture pours out). Its observers hear the gesture events
/// (eBowlObjectEvent), the pour progress (the giving mixture's ratio, as a float) and, once the
/// transfer is complete, eBowlTransferState.TRANSFER_COMPLETED. TransferPercentage of the content
/// goes into the destination; the step records what moved so that ResetBowl can undo it.
/// The receiving bowl is initialised without a destination and only rests on its anchor.
/// </summary>
public class BowlTransferController : SubjectObserver
{
    #region Defines

    public enum eBowlObjectEvent
    {
        DRAG_BEGAN = 0,
        BACK_TO_IDLE,
        READY_TO_POUR,
        POURING_STARTED,
        POURING_STOPPED,
        POURING_DONE
    }

    #endregion

    #region Constants

    /// <summary>
    /// Drop radius (world units) around the pouring spot, used when the destination has no
    /// dragging zone.
    /// </summary>
    public const float TARGET_RADIUS = 200f;
    /// <summary>
    /// The dragged bowl is pulled this far towards the camera so it draws over the scene.
    /// </summary>
    public const float DRAG_DEPTH_OFFSET = -20f;

    protected const float ANIMATION_TIME = 0.3f;
    /// <summary>
    /// Moves take m_AnimationTime per m_AnimationSpeed units of distance.
    /// </summary>
    protected const float ANIMATION_SPEED = 300f;
    protected const float RATIO_TOLERANCE = 0.001f;

    #endregion

    #region Public fields

    /// <summary>
    /// The pouring content of this bowl; the bowl's current content when not set.
    /// </summary>
    public DynamicMixture m_MixtureController;
    public BakingTouchableObject m_TouchableObject;
    public HintAnimation m_HintAnimation;
    /// <summary>
    /// Offset of the bowl from any anchor it is placed on.
    /// </summary>
    public Vector3 m_BowlTransferOffset = Vector3.zero;

    #endregion

    #region Protected fields

    [SerializeField]
    protected float m_AnimationTime = ANIMATION_TIME;
    [SerializeField]
    protected float m_AnimationSpeed = ANIMATION_SPEED;

    protected eBowlTransferState? m_CurrentState = eBowlTransferState.NONE;
    protected bool m_IsEnabled = false;
    protected float m_TransferPercentage = 1f;

    protected Bowl m_Bowl;
    protected Bowl m_DestinationBowl;
    protected Transform m_IdleAnchor;
    protected Transform m_ObjectTransform;
    protected Vector3 m_InitialPosition;
    protected Vector3 m_InitialAngles;
    protected InterpolationAnimation m_CurrentAnimation;

    protected bool m_HasInitialMixtureRatio = false;
    protected float m_InitialMixtureRatio = 0f;
    protected bool m_ContentTransferred = false;
    /// <summary>
    /// Special ingredient pieces given to the destination, per ingredient type.
    /// </summary>
    protected Dictionary<string, int> m_TransferredSpecialIngredients = new Dictionary<string, int>();

    #endregion

    #region Properties

    public float TransferPercentage
    {
        get { return m_TransferPercentage; }
        set { m_TransferPercentage = Mathf.Clamp01(value); }
    }

    public bool IsTransferCompleted
    {
        get { return m_CurrentState == eBowlTransferState.TRANSFER_COMPLETED; }
    }

    public eBowlTransferState? CurrentState
    {
        get { return m_CurrentState; }
    }

    public bool IsEnabled
    {
        get { return m_IsEnabled; }
    }

    #endregion

    #region Unity

    protected virtual void Awake()
    {
        m_Bowl = GetComponent<Bowl>();

        if (m_TouchableObject == null)
        {
            m_TouchableObject = GetComponentInChildren<BakingTouchableObject>();
        }

        m_ObjectTransform = (m_TouchableObject != null) ? m_TouchableObject.transform : transform;

        if (m_TouchableObject != null)
        {
            m_TouchableObject.RegisterObserver(this);
        }

        if (m_MixtureController == null)
        {
            BowlContentController contentController = GetComponent<BowlContentController>();
            if (contentController != null && contentController.m_BowlContents.Count > 0)
            {
                m_MixtureController = contentController.CurrentBowlContent as DynamicMixture;
            }
        }

        if (m_MixtureController != null)
        {
            m_MixtureController.RegisterObserver(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopInterpolationAnimation();

        if (m_TouchableObject != null)
        {
            m_TouchableObject.UnregisterObserver(this);
            m_TouchableObject = null;
        }

        if (m_MixtureController != null)
        {
            m_MixtureController.UnregisterObserver(this);
            m_MixtureController = null;
        }

        m_HintAnimation = null;
        m_Bowl = null;
        m_DestinationBowl = null;
        m_IdleAnchor = null;
        m_ObjectTransform = null;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Prepares the bowl on its anchor. With a destination the bowl gives (it can be dragged and
    /// poured); without one it only receives.
    /// </summary>
    public void InitBowlTransfer(Transform anchor, Bowl destinationBowl)
    {
        StopInterpolationAnimation();

        m_IdleAnchor = anchor;
        m_DestinationBowl = destinationBowl;
        m_ContentTransferred = false;

        if (m_MixtureController != null)
        {
            m_InitialMixtureRatio = m_MixtureController.CurrentMixtureRatio;
            m_HasInitialMixtureRatio = true;
        }

        m_CurrentState = eBowlTransferState.NONE;

        if (m_DestinationBowl != null)
        {
            UpdateToNextState(eBowlTransferState.IDLE);
        }
    }

    /// <summary>
    /// Turns the transfer on or off. Off, the bowl ignores touches and stops pouring.
    /// </summary>
    public virtual void EnableBowlTransfer(bool enable)
    {
        m_IsEnabled = enable;

        if (enable)
        {
            if (m_CurrentState == eBowlTransferState.IDLE)
            {
                StartHint();
            }
            else if (m_CurrentState == eBowlTransferState.READY_TO_POUR || m_CurrentState == eBowlTransferState.POURING)
            {
                EnablePouring(true);
            }
        }
        else
        {
            StopHint();

            if (m_CurrentState == eBowlTransferState.DRAGGED)
            {
                TouchManager.Instance.CancelAllTouches();
                UpdateToNextState(eBowlTransferState.MOVE_TO_IDLE_ANCHOR);
            }
            else if (m_CurrentState == eBowlTransferState.READY_TO_POUR || m_CurrentState == eBowlTransferState.POURING)
            {
                EnablePouring(false);
            }
        }
    }

    /// <summary>
    /// Sends the giving bowl straight to the pouring spot, without a drag.
    /// </summary>
    public void MoveToTransferAnchor()
    {
        if (m_DestinationBowl == null)
        {
            return;
        }

        if (m_CurrentState == eBowlTransferState.NONE || m_CurrentState == eBowlTransferState.IDLE)
        {
            m_InitialPosition = m_ObjectTransform.position;
            m_InitialAngles = m_ObjectTransform.eulerAngles;
            StopHint();
            UpdateToNextState(eBowlTransferState.MOVE_TO_TRANSFER_ANCHOR);
        }
    }

    /// <summary>
    /// Puts the bowl back on its anchor and undoes what the last transfer moved: the giving bowl
    /// takes back the given amounts, the receiving bowl gives back what it received. The amounts
    /// are forgotten once undone.
    /// </summary>
    public void ResetBowl(Transform anchor, Dictionary<string, float> ingredients, Dictionary<string, float> foodColoring)
    {
        StopInterpolationAnimation();
        StopHint();

        if (m_MixtureController != null)
        {
            m_MixtureController.EnablePouring(false);
            m_MixtureController.MinimumMixtureRatio = 0f;
        }

        bool isGiver = m_DestinationBowl != null;

        if (m_Bowl != null)
        {
            m_Bowl.IsTransfering = false;

            // The giving bowl gets its amounts back; the receiving one loses them.
            float sign = isGiver ? 1f : -1f;

            if (ingredients != null)
            {
                foreach (KeyValuePair<string, float> ingredient in ingredients)
                {
                    m_Bowl.AddIngredient(ingredient.Key, sign * ingredient.Value, true);
                }

                ingredients.Clear();
            }

            if (foodColoring != null)
            {
                foreach (KeyValuePair<string, float> coloring in foodColoring)
                {
                    m_Bowl.AddFoodColoring(coloring.Key, sign * coloring.Value);
                }

                foodColoring.Clear();
            }
        }

        if (isGiver)
        {
            foreach (KeyValuePair<string, int> specialIngredient in m_TransferredSpecialIngredients)
            {
                m_DestinationBowl.AddSpecialIngredient(specialIngredient.Key, -specialIngredient.Value, true);
            }

            m_TransferredSpecialIngredients.Clear();

            if (m_MixtureController != null && m_HasInitialMixtureRatio)
            {
                m_MixtureController.Reset(m_InitialMixtureRatio);
            }
        }

        m_ContentTransferred = false;

        if (anchor != null)
        {
            m_ObjectTransform.position = anchor.position + m_BowlTransferOffset;
        }

        m_CurrentState = eBowlTransferState.NONE;
    }

    /// <summary>
    /// The step changes: any drag or move is dropped and the bowl stops pouring.
    /// </summary>
    public void GetReadyToExit()
    {
        if (m_CurrentState == eBowlTransferState.DRAGGED)
        {
            TouchManager.Instance.CancelAllTouches();
        }

        StopInterpolationAnimation();
        StopHint();

        if (m_MixtureController != null && m_CurrentState != eBowlTransferState.NONE)
        {
            m_MixtureController.EnablePouring(false);
        }

        m_IsEnabled = false;

        if (m_CurrentState != eBowlTransferState.TRANSFER_COMPLETED)
        {
            m_CurrentState = eBowlTransferState.NONE;
        }
    }

    public bool IsReadyToExit()
    {
        return m_CurrentState != eBowlTransferState.DRAGGED &&
               m_CurrentState != eBowlTransferState.MOVE_TO_TRANSFER_ANCHOR &&
               m_CurrentState != eBowlTransferState.MOVE_TO_IDLE_ANCHOR;
    }

    #endregion

    #region Observer

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (args is TouchableComponent.TouchableComponentState && subject is BakingTouchableObject)
        {
            if (m_IsEnabled)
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
        else if (args is DynamicMixture.ePouringEvent && subject is DynamicMixture)
        {
            OnPouringEvent((DynamicMixture.ePouringEvent)args);
        }
    }

    #endregion

    #region State machine

    protected virtual void UpdateToNextState(eBowlTransferState? nextState = null)
    {
        eBowlTransferState? previousState = m_CurrentState;

        if (nextState != null)
        {
            m_CurrentState = nextState;
        }
        else if (m_CurrentState != null)
        {
            switch (m_CurrentState.Value)
            {
                case eBowlTransferState.NONE:
                    m_CurrentState = eBowlTransferState.IDLE;
                    break;
                case eBowlTransferState.IDLE:
                    m_CurrentState = eBowlTransferState.DRAGGED;
                    break;
                case eBowlTransferState.DRAGGED:
                    m_CurrentState = eBowlTransferState.MOVE_TO_TRANSFER_ANCHOR;
                    break;
                case eBowlTransferState.MOVE_TO_TRANSFER_ANCHOR:
                    m_CurrentState = eBowlTransferState.READY_TO_POUR;
                    break;
                case eBowlTransferState.READY_TO_POUR:
                    m_CurrentState = eBowlTransferState.POURING;
                    break;
                case eBowlTransferState.POURING:
                    m_CurrentState = eBowlTransferState.TRANSFER_COMPLETED;
                    break;
                case eBowlTransferState.MOVE_TO_IDLE_ANCHOR:
                    m_CurrentState = eBowlTransferState.IDLE;
                    break;
            }
        }

        if (previousState != m_CurrentState)
        {
            OnStateChanged(previousState);
        }
    }

    protected virtual void OnStateChanged(eBowlTransferState? previousState)
    {
        if (m_CurrentState == null)
        {
            return;
        }

        switch (m_CurrentState.Value)
        {
            case eBowlTransferState.IDLE:
                if (m_IsEnabled)
                {
                    StartHint();
                }
                break;
            case eBowlTransferState.MOVE_TO_TRANSFER_ANCHOR:
                MoveTo(GetTransferPosition(), true);
                break;
            case eBowlTransferState.READY_TO_POUR:
                OnReadyToPour();
                break;
            case eBowlTransferState.POURING:
                OnPouringStarted();
                break;
            case eBowlTransferState.TRANSFER_COMPLETED:
                OnTransferCompleted();
                break;
            case eBowlTransferState.MOVE_TO_IDLE_ANCHOR:
                MoveTo(m_InitialPosition, false);
                break;
        }
    }

    #endregion

    #region Dragging

    protected virtual void OnValidTouchBegan()
    {
        if (m_CurrentState != eBowlTransferState.IDLE || m_TouchableObject == null || !m_TouchableObject.IsDraggable)
        {
            return;
        }

        InactivityManager.Instance.StopAllInactivityObjects();

        // The start position is kept before the depth offset, so the bowl goes back to its depth.
        m_InitialPosition = m_ObjectTransform.position;
        m_InitialAngles = m_ObjectTransform.eulerAngles;
        m_ObjectTransform.position = new Vector3(m_InitialPosition.x, m_InitialPosition.y, m_InitialPosition.z + DRAG_DEPTH_OFFSET);

        StopHint();

        NotifyObservers(eBowlObjectEvent.DRAG_BEGAN);
        UpdateToNextState();
    }

    protected virtual void OnMoved()
    {
        // Reaching the destination during the drag completes it at once; touches are cancelled
        // so the touch end does not run it again.
        if (m_CurrentState == eBowlTransferState.DRAGGED && IsInTransferZone())
        {
            TouchManager.Instance.CancelAllTouches();
            UpdateToNextState(eBowlTransferState.MOVE_TO_TRANSFER_ANCHOR);
        }
    }

    protected virtual void OnTouchEnd()
    {
        if (m_CurrentState == eBowlTransferState.DRAGGED)
        {
            UpdateToNextState(IsInTransferZone() ? eBowlTransferState.MOVE_TO_TRANSFER_ANCHOR : eBowlTransferState.MOVE_TO_IDLE_ANCHOR);
        }
    }

    protected virtual bool IsInTransferZone()
    {
        if (m_DestinationBowl == null)
        {
            return false;
        }

        Vector3 position = m_ObjectTransform.position;

        if (m_DestinationBowl.m_DraggingZone != null)
        {
            // The zone's own depth is used so only x and y count.
            Vector3 testedPosition = new Vector3(position.x, position.y, m_DestinationBowl.m_DraggingZone.bounds.center.z);
            return m_DestinationBowl.m_DraggingZone.bounds.Contains(testedPosition);
        }

        Vector3 target = GetTransferPosition();
        return Vector2.Distance(new Vector2(position.x, position.y), new Vector2(target.x, target.y)) <= TARGET_RADIUS;
    }

    /// <summary>
    /// Where the giving bowl pours from: the destination's transfer anchor (or the destination
    /// itself), plus this bowl's offset, at this bowl's depth.
    /// </summary>
    protected virtual Vector3 GetTransferPosition()
    {
        Transform target = null;

        if (m_DestinationBowl != null)
        {
            target = m_DestinationBowl.TransferAnchor;

            if (target == null)
            {
                target = m_DestinationBowl.transform;
            }
        }

        if (target == null)
        {
            return m_ObjectTransform.position;
        }

        Vector3 position = target.position + m_BowlTransferOffset;
        position.z = m_ObjectTransform.position.z;
        return position;
    }

    /// <summary>
    /// Moves the bowl to the pouring spot (toTransferAnchor) or back to where it rested.
    /// </summary>
    protected virtual void MoveTo(Vector3 position, bool toTransferAnchor)
    {
        StopInterpolationAnimation();

        float distance = Vector3.Distance(m_ObjectTransform.position, position);
        float time = m_AnimationTime * distance / m_AnimationSpeed;

        if (toTransferAnchor)
        {
            m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, position, m_InitialAngles, m_ObjectTransform.localScale, time, InterpolationAnimation.EaseInOutType.Quad, OnMovedToTransferAnchor, true);
        }
        else
        {
            m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_ObjectTransform.gameObject, position, m_InitialAngles, m_ObjectTransform.localScale, time, InterpolationAnimation.EaseInOutType.Quad, OnMovedToIdleAnchor, true);
        }

        m_CurrentAnimation._IsLocal = false;
        m_CurrentAnimation.StartAnimation();
    }

    protected virtual void OnMovedToTransferAnchor(GameObject movedObject)
    {
        m_CurrentAnimation = null;
        UpdateToNextState();
    }

    protected virtual void OnMovedToIdleAnchor(GameObject movedObject)
    {
        m_CurrentAnimation = null;
        m_ObjectTransform.position = m_InitialPosition;

        NotifyObservers(eBowlObjectEvent.BACK_TO_IDLE);
        UpdateToNextState();
        InactivityManager.Instance.StartInactivityObject();
    }

    protected void StopInterpolationAnimation()
    {
        if (m_CurrentAnimation != null)
        {
            // Clearing the delegate keeps the stopped move from advancing the state machine.
            m_CurrentAnimation.m_InterpolationCompleteDelegate = null;
            m_CurrentAnimation.StopAnimation(true);
            m_CurrentAnimation = null;
        }
    }

    #endregion

    #region Pouring

    protected virtual void OnReadyToPour()
    {
        if (m_TouchableObject != null)
        {
            // The bowl stays at the pouring spot from now on.
            m_TouchableObject.IsDraggable = false;
        }

        if (m_MixtureController != null)
        {
            // Pouring stops once the given share has left: with 0.5 of a full bowl, at 0.5.
            float startRatio = m_MixtureController.CurrentMixtureRatio;
            m_MixtureController.MinimumMixtureRatio = startRatio * (1f - m_TransferPercentage);
        }

        EnablePouring(m_IsEnabled);

        NotifyObservers(eBowlObjectEvent.READY_TO_POUR);
    }

    protected virtual void OnPouringEvent(DynamicMixture.ePouringEvent pouringEvent)
    {
        switch (pouringEvent)
        {
            case DynamicMixture.ePouringEvent.POURING_IN_STARTED:
                if (m_CurrentState == eBowlTransferState.READY_TO_POUR)
                {
                    UpdateToNextState();
                }

                if (m_CurrentState == eBowlTransferState.POURING)
                {
                    NotifyObservers(eBowlObjectEvent.POURING_STARTED);
                }
                break;

            case DynamicMixture.ePouringEvent.POURING_OUT_STARTED:
                if (m_CurrentState == eBowlTransferState.POURING)
                {
                    if (HasPouredEnough())
                    {
                        UpdateToNextState();
                    }
                    else
                    {
                        NotifyObservers(eBowlObjectEvent.POURING_STOPPED);
                    }
                }
                break;

            case DynamicMixture.ePouringEvent.MIXTURE_RATIO_CHANGED:
            case DynamicMixture.ePouringEvent.POURING_MIXTURE_RATIO_CHANGED:
                if (m_CurrentState == eBowlTransferState.POURING)
                {
                    // Progress: observers read the ratio from the mixture.
                    NotifyObservers(m_MixtureController.CurrentMixtureRatio);

                    if (HasPouredEnough())
                    {
                        UpdateToNextState();
                    }
                }
                break;
        }
    }

    protected virtual bool HasPouredEnough()
    {
        return m_MixtureController == null || m_MixtureController.CurrentMixtureRatio <= m_MixtureController.MinimumMixtureRatio + RATIO_TOLERANCE;
    }

    protected virtual void OnPouringStarted()
    {
        if (m_Bowl != null)
        {
            m_Bowl.IsTransfering = true;
        }

        GiveContentToDestination();
    }

    protected virtual void OnTransferCompleted()
    {
        EnablePouring(false);

        TakeGivenContentOut();

        if (m_Bowl != null)
        {
            m_Bowl.IsTransfering = false;
        }

        NotifyObservers(eBowlObjectEvent.POURING_DONE);
        NotifyObservers(eBowlTransferState.TRANSFER_COMPLETED);
    }

    protected void EnablePouring(bool enable)
    {
        if (m_MixtureController != null)
        {
            m_MixtureController.EnablePouring(enable);
        }
    }

    /// <summary>
    /// The destination receives the given share of this bowl's ingredients and colouring as soon
    /// as the pour starts, so it fills while the content flows; the step keeps the amounts.
    /// </summary>
    protected virtual void GiveContentToDestination()
    {
        if (m_ContentTransferred || m_DestinationBowl == null || m_Bowl == null)
        {
            return;
        }

        m_ContentTransferred = true;

        BowlTransferRecipeStep step = RecipeManager.Instance.GetCurrentRecipeStep() as BowlTransferRecipeStep;

        foreach (KeyValuePair<string, float> ingredient in new List<KeyValuePair<string, float>>(m_Bowl.CurrentIngredientsInBowl))
        {
            float quantity = ingredient.Value * m_TransferPercentage;
            m_DestinationBowl.AddIngredient(ingredient.Key, quantity, true);

            if (step != null)
            {
                step.AddIngredient(step.AddedIngredientsToBowl, ingredient.Key, quantity);
            }
        }

        foreach (KeyValuePair<string, float> coloring in new List<KeyValuePair<string, float>>(m_Bowl.FoodColoringIngredients))
        {
            float quantity = coloring.Value * m_TransferPercentage;
            m_DestinationBowl.AddFoodColoring(coloring.Key, quantity);

            if (step != null)
            {
                step.AddIngredient(step.AddedFoodColoringToBowl, coloring.Key, quantity);
            }
        }
    }

    /// <summary>
    /// The given share leaves this bowl, and the pieces of special ingredients that may change
    /// bowls appear in the destination.
    /// </summary>
    protected virtual void TakeGivenContentOut()
    {
        if (m_DestinationBowl == null || m_Bowl == null)
        {
            return;
        }

        BowlTransferRecipeStep step = RecipeManager.Instance.GetCurrentRecipeStep() as BowlTransferRecipeStep;

        foreach (KeyValuePair<string, List<SpecialIngredient>> pair in m_Bowl.BowlContentController.SpecialIngredients)
        {
            if (pair.Value.Count > 0 && pair.Value[0].CanTransferBowls)
            {
                int count = Mathf.RoundToInt(pair.Value.Count * m_TransferPercentage);

                if (count > 0)
                {
                    m_DestinationBowl.AddSpecialIngredient(pair.Key, count, true);

                    if (m_TransferredSpecialIngredients.ContainsKey(pair.Key))
                    {
                        m_TransferredSpecialIngredients[pair.Key] += count;
                    }
                    else
                    {
                        m_TransferredSpecialIngredients.Add(pair.Key, count);
                    }
                }
            }
        }

        foreach (KeyValuePair<string, float> ingredient in new List<KeyValuePair<string, float>>(m_Bowl.CurrentIngredientsInBowl))
        {
            float quantity = ingredient.Value * m_TransferPercentage;
            m_Bowl.AddIngredient(ingredient.Key, -quantity, true);

            if (step != null)
            {
                step.AddIngredient(step.RemovedIngredientsFromBowl, ingredient.Key, quantity);
            }
        }
    }

    #endregion

    #region Hint

    protected void StartHint()
    {
        if (m_HintAnimation != null)
        {
            m_HintAnimation.StartAnimation();
        }
    }

    protected void StopHint()
    {
        if (m_HintAnimation != null)
        {
            m_HintAnimation.StopAnimation();
        }
    }

    #endregion
}
