/*
 * Moves a top dessert layer from a separated anchor to an assembled anchor, driven by touch states
 * it gets as an observer of a BakingTouchableObject. In SWIPE mode, a long enough swipe in the
 * configured vertical direction starts an iTween move that calls back OnAssemblingCompleted. In
 * DRAG mode, each touch move sets the y position directly until it comes within a snap threshold
 * of the assembled anchor. Observers get ASSEMBLING when movement starts and ASSEMBLED when it
 * ends, and the hint runs only while neither state is reached. Reset returns the layer to the
 * separated anchor.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Moves a dessert layer onto its assembled position by swipe or drag.
/// </summary>
public class AssembleController : SubjectObserver
{
    // Enums
    protected enum eMoveDirection      { UP, DOWN }
    protected enum eMoveType            { DRAG, SWIPE }
    public enum eAssemblingEvent
    {
        ASSEMBLING,
        ASSEMBLED
    }

    // Constants
    protected const float MOVE_DISTANCE_THRESHOLD = 10f;
    protected const float MOVEMENT_SPEED = 200f;
    /// <summary>
    /// iTween invokes these methods by name on the target game object, so renaming either method
    /// breaks the callback without a compile error.
    /// </summary>
    private const string ON_ASSEMBLING_COMPLETE_CALLBACK    = "OnAssemblingCompleted";
    private const string ON_ASSEMBLING_UPDATE_CALLBACK      = "OnAssemblingUpdate";
    private const float INACTIVITY_HINT_DEPTH_OFFSET       = -1;

    // References
    [SerializeField]
    protected GameObject m_TopLayer;
    [SerializeField]
    protected GameObject m_TopLayerSeparatedAnchor;
    [SerializeField]
    protected GameObject m_TopLayerAssembledAnchor;
    public GameObject AssembledAnchor { get { return m_TopLayerAssembledAnchor; } }
    [SerializeField]
    protected BakingTouchableObject m_TouchableObject;
    [SerializeField]
    protected HintAnimation m_HintAnimation;
    [SerializeField]
    protected AudioClip m_AssemblingCompleteSFX;
    
    // Setup
    [SerializeField]
    protected eMoveDirection m_MoveDirection    = eMoveDirection.DOWN;
    [SerializeField]
    protected eMoveType m_MoveType              = eMoveType.SWIPE;
    /// <summary>
    /// World-space y distance from the assembled anchor within which a drag snaps into place.
    /// </summary>
    [SerializeField]
    protected float m_DragSnapThreshold;
    [SerializeField]
    private string m_AssemblingType             = string.Empty;
    public string AssemblingType { get { return m_AssemblingType; } }
    [SerializeField]
    private bool    m_StartHintOnEnable         = true;

    // Control
    protected Vector3 m_LastTouchedPosition;
    protected bool m_IsAssembled;
    protected bool m_IsAssembling;
    /// <summary>
    /// Smallest half-size of this object's collider; it is added to MOVE_DISTANCE_THRESHOLD, so a
    /// swipe must be longer than the part itself.
    /// </summary>
    private float m_MinDessertPartExtents;
    private Vector3 m_DessertPartExtents;

    /// <summary>
    /// Awake
    /// </summary>
    protected virtual void Awake()
    {
        // Stopped here so the hint starts only through OnEnable or Reset, under their state
        // checks.
        StopHintAnimation();
    }

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Half the collider size per axis; e.g. size (4, 2, 6) gives extents (2, 1, 3) and a
        // minimum of 1.
        m_DessertPartExtents = gameObject.collider.bounds.size / 2f;
        m_MinDessertPartExtents = Mathf.Min(Mathf.Min(m_DessertPartExtents.x, m_DessertPartExtents.y), m_DessertPartExtents.z);
        // Prefers the serialized reference, then an existing component, and adds a new one as a
        // last resort.
        m_TouchableObject = m_TouchableObject ?? gameObject.GetComponent<BakingTouchableObject>() ?? gameObject.AddComponent<BakingTouchableObject>();
        if (m_TouchableObject != null)
        {
            // Registration is what routes touch states into OnNotify.
            m_TouchableObject.RegisterObserver(this);
        }
    }

    /// <summary>
    /// Reset
    /// </summary>
    public virtual void Reset()
    {
        // Puts the layer back at its separated start and clears both flags, so swipes and drags
        // are accepted again.
        m_TopLayer.transform.position = m_TopLayerSeparatedAnchor.transform.position;
        m_IsAssembled = false;
        m_IsAssembling = false;

        SetTopLayerActive(true);
        if (!m_IsAssembled &&!m_IsAssembling)
        {
            StartHintAnimation();
        }

    }

    /// <summary>
    /// Raises enable event.
    /// </summary>
    protected virtual void OnEnable()
    {
        // m_StartHintOnEnable lets a setup keep the hint off when the component is re-enabled.
        if (!m_IsAssembled && !m_IsAssembling && m_StartHintOnEnable)
        {
            StartHintAnimation();
        }
    }

    /// <summary>
    /// Raises disable event.
    /// </summary>
    protected virtual void OnDisable()
    {
        StopHintAnimation();
    }

    /// <summary>
    /// Notify observers
    /// </summary>
    /// <param name="subject"></param>
    /// <param name="args"></param>
    public override void OnNotify(ISubject subject, object args)
    {
        // Touchable object event
        if (enabled)
        {
            BakingTouchableObject _Touchable = subject as BakingTouchableObject;
            if (_Touchable != null)
            {
                // args must be the boxed touch state; any other boxed type throws
                // InvalidCastException here.
                TouchableComponent.TouchableComponentState _State = (TouchableComponent.TouchableComponentState)(int)args;
                Vector3 _TouchedPosition = _Touchable.LastTouchWorldPosition;
                switch (_State)
                {
                case TouchableComponent.TouchableComponentState.TouchBegan:      OnTouchBegan(_TouchedPosition);     break;
                case TouchableComponent.TouchableComponentState.TouchEnded:      OnTouchEnded(_TouchedPosition);     break;
                case TouchableComponent.TouchableComponentState.TouchMoved:      OnTouchMoved(_TouchedPosition);     break;
                }
            }
        }
        base.OnNotify(subject, args);
    }

    /// <summary>
    /// Start hint animation.
    /// </summary>
    public virtual void StartHintAnimation()
    {
        if (m_HintAnimation != null)
        {
            m_HintAnimation.StartAnimation();
        }
    }

    /// <summary>
    /// Start assembling transition.
    /// </summary>
    protected virtual void StartAssembling()
    {
        NotifyObservers(eAssemblingEvent.ASSEMBLING);
        Hashtable _Args = new Hashtable();
        _Args.Add("position",m_TopLayerAssembledAnchor.transform.position);
        _Args.Add("easetype",iTween.EaseType.easeInOutQuad);
        // With "speed", iTween derives the duration from the distance, so the move takes longer
        // the farther apart the anchors are.
        _Args.Add("speed", MOVEMENT_SPEED);
        _Args.Add("oncomplete", ON_ASSEMBLING_COMPLETE_CALLBACK);
        _Args.Add("oncompletetarget", this.gameObject);
        _Args.Add("onupdate", ON_ASSEMBLING_UPDATE_CALLBACK);
        _Args.Add("onupdatetarget", this.gameObject);
        // The tween moves m_TopLayer, not this object; completion arrives later through the
        // oncomplete callback.
        iTween.MoveTo(m_TopLayer, _Args);
    }

    /// <summary>
    /// Raises the assembling complete event.
    /// </summary>
    protected virtual void OnAssemblingCompleted()
    {
        m_IsAssembled = true;
        // Turns off the top layer's touch component and collider, so the assembled layer takes no
        // further input.
        SetTopLayerActive(false);
        NotifyObservers(eAssemblingEvent.ASSEMBLED);
        StopHintAnimation();

        // Play audioclip
        if (m_AssemblingCompleteSFX != null && !AudioManager.Instance.IsSFXPlaying(m_AssemblingCompleteSFX))
        {
            // Skipped while the same clip is already playing, so repeated completions do not stack
            // the sound.
            AudioManager.Instance.PlaySFX(m_AssemblingCompleteSFX);
        }

    }

    /// <summary>
    /// Raises the assembling update event.
    /// </summary>
    protected virtual void OnAssemblingUpdate()
    {
    }

    /// <summary>
    /// Touch began.
    /// </summary>
    /// <param name="position">Position.</param>
    protected virtual void OnTouchBegan(Vector3 position)
    {
        if (!m_IsAssembling)
        {
            // The start point is captured only while idle, so a new touch during the tween does
            // not change it.
            m_LastTouchedPosition = position;
        }
    }

    /// <summary>
    /// Touch ended.
    /// </summary>
    /// <param name="position">Position.</param>
    protected virtual void OnTouchEnded(Vector3 position)
    {
        if (m_MoveType == eMoveType.SWIPE && !m_IsAssembling)
        {
            // The implicit conversion to Vector2 drops the z components, so only the x/y offset
            // counts.
            float _Distance = Vector2.Distance(m_LastTouchedPosition, position);
            // E.g. a minimum extent of 1 needs a distance above 11; a swipe from (0, 100) to (5,
            // 50) is about 50.2 and passes.
            bool _IsValidDistance = _Distance > (m_MinDessertPartExtents + MOVE_DISTANCE_THRESHOLD);
            if (_IsValidDistance)
            {
                Vector2 _PositionDifference = position - m_LastTouchedPosition;
                Vector2 _Direction = _PositionDifference.normalized;
                // Evaluate current movement direction and the setup vs properties
                bool _IsTouchDirectionOK = (_Direction.y > 0f && m_MoveDirection == eMoveDirection.UP) 
                                            || (_Direction.y < 0 && m_MoveDirection == eMoveDirection.DOWN);
                // True when the swipe is more vertical than horizontal; the (5, -50) swipe
                // normalizes to about (0.10, -0.99), which passes this check and, with DOWN, the
                // direction check too.
                bool _IsTouchHorizontalMovement = Mathf.Abs(_Direction.y) > Mathf.Abs(_Direction.x);
                if (_IsTouchDirectionOK && _IsTouchHorizontalMovement)
                {
                    // Set before the tween starts, so further swipes are ignored until Reset.
                    m_IsAssembling = true;
                    StartAssembling();
                }
            }
        }
    }

    /// <summary>
    /// Touch moved
    /// </summary>
    /// <param name="position">Position.</param>
    protected virtual void OnTouchMoved(Vector3 position)
    {
        // Drag notifies observers that assembling began on the first move; the manual
        // positioning below moves the layer.
        if (m_MoveType == eMoveType.DRAG && !m_IsAssembled)
        {
            if (!m_IsAssembling)
            {
                // Only the first move of a drag sends ASSEMBLING; later moves skip this block.
                m_IsAssembling = true;
                NotifyObservers(eAssemblingEvent.ASSEMBLING);
            }
            float _AssembledDessertPositionY = m_TopLayerAssembledAnchor.transform.position.y;
            // E.g. DOWN with the assembled anchor at y 2 and a threshold of 0.5: any touch at y
            // 2.5 or lower snaps.
            bool _IsSnapCompleted = (m_MoveDirection == eMoveDirection.DOWN && position.y <= _AssembledDessertPositionY + m_DragSnapThreshold)
                || (m_MoveDirection == eMoveDirection.UP && position.y >= _AssembledDessertPositionY - m_DragSnapThreshold);
            if (_IsSnapCompleted)
            {
                SetPositionY(_AssembledDessertPositionY);
                // Sets m_IsAssembled, so moves after the snap are ignored.
                OnAssemblingCompleted();
            }
            else
            {
                float _TopLayerSeparatedAnchorPositionY = m_TopLayerSeparatedAnchor.transform.position.y;
                // Rejects positions beyond the separated anchor, e.g. above it when moving DOWN,
                // so the layer cannot be dragged past its start; OnAssemblingUpdate is still
                // called either way.
                bool _IsValidDragMovement = !(m_MoveDirection == eMoveDirection.DOWN && position.y > _TopLayerSeparatedAnchorPositionY)
                    && !(m_MoveDirection == eMoveDirection.UP && position.y < _TopLayerSeparatedAnchorPositionY);
                if (_IsValidDragMovement)
                {
                    SetPositionY(position.y);
                }
                OnAssemblingUpdate();
            }
        }
    }

    /// <summary>
    /// Set y position.
    /// </summary>
    /// <param name="y">Y position.</param>
    protected virtual void SetPositionY(float y)
    {
        // Moves this component's own transform and keeps its x and z.
        Vector3 _Position = transform.position;
        _Position.y = y;
        transform.position = _Position;
    }

    /// <summary>
    /// Stop hint animation
    /// </summary>
    protected virtual void StopHintAnimation()
    {
        if (m_HintAnimation != null)
        {
            m_HintAnimation.StopAnimation();
        }
    }

    /// <summary>
    /// Turns on/off the top layer touchable components.
    /// </summary>
    /// <param name="isActive">If set to <c>true</c> is active.</param>
    protected virtual void SetTopLayerActive(bool isActive)
    {
        // Either component may be missing; each one found is toggled on its own.
        BakingTouchableObject _TouchableObject = m_TopLayer.GetComponent<BakingTouchableObject>();
        if (_TouchableObject != null)
        {
            _TouchableObject.enabled = isActive;
        }
        BoxCollider _TouchableCollider = m_TopLayer.GetComponent<BoxCollider>();
        if (_TouchableCollider != null)
        {
            _TouchableCollider.enabled = isActive;
        }
    }
}
