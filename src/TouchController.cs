/*
 * Component that receives touch events through a registered TouchableComponent and passes them to
 * a TouchBehaviour chosen by eTouchBehaviour. Awake registers with the touch handler first, then
 * builds the behaviour. After that, each began, moved and ended event is dropped while inactive,
 * or otherwise announced to observers and then forwarded. Behaviours report outcomes back through
 * Notify, which rebroadcasts SUCCESS or FAIL to the same observers.
 */
using UnityEngine;

public class TouchController : Subject , ITouchable{

    #region Enums
    public enum eTouchBehaviour { Standard, Drag, Swipe, Flick, Crank, CrankFlick, DragLimited, CircleAnywhere }
	public enum eTouchBehaviourSuccessEvent  { SUCCESS, FAIL }
    #endregion

    #region Fields & Properties
    protected TouchableComponent m_TouchableComponent;
    
    [SerializeField] protected bool m_IsActive = true;
    [SerializeField] protected eTouchBehaviour m_TouchBehaviourType = eTouchBehaviour.Standard;
    [SerializeField] protected bool m_IsDraggable = false;
    /// <summary>
    /// These registration settings are read once in RegisterTouchableComponent, so changing them
    /// after Awake does not reach the touch handler.
    /// </summary>
    [SerializeField] protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;
    [SerializeField] protected bool m_SwallowTouches = true;
    [SerializeField] protected bool m_HandleMultiTouch = true;
    /// <summary>
    /// Copied to each new behaviour by InitValues; the LockAxis property writes only to the current
    /// behaviour, so rebuilding it restores this serialized value.
    /// </summary>
    [SerializeField] protected TouchBehaviour.eAxis m_LockAxis = TouchBehaviour.eAxis.X_AND_Y;

    private TouchBehaviour m_TouchBehaviour;
    
    public TouchBehaviour TouchBehaviour { get { return m_TouchBehaviour; } }
    public eTouchBehaviour TouchBehaviourType {
        get { return m_TouchBehaviourType; }
        // Setting the type always creates a fresh behaviour, so positions and deltas recorded by
        // the old one are lost.
        set { m_TouchBehaviourType = value; InitBehaviour(); }
    }
    public bool IsActive { get { return m_IsActive; } 
        // Toggles the collider together with the flag, which the touch handlers also check.
        set { GetComponent<Collider>().enabled = value; m_IsActive = value; } 
    }
    /// <summary>
    /// These forwarding properties read m_TouchBehaviour, which is null until Awake builds it.
    /// </summary>
    public float DeltaTime { get { return m_TouchBehaviour.DeltaTime; } }
    public Vector2 DeltaPosition { get { return m_TouchBehaviour.DeltaPosition; } }
    public Vector3 StartPosition { get { return m_TouchBehaviour.StartPosition; } }
    /// <summary>
    /// TouchBehaviour itself leaves DraggingOffset at zero, so for it this equals StartPosition.
    /// </summary>
    public Vector3 StartPositionWithOffset { get { return m_TouchBehaviour.StartPosition + m_TouchBehaviour.DraggingOffset; } }
    public Vector3 EndPosition { get { return m_TouchBehaviour.EndPosition; } }
    public Vector3 LastTouchWorldPosition { get { return m_TouchBehaviour.LastTouchWorldPosition; } }
    public bool IsDraggable { get { return m_IsDraggable; } }
    public Vector3 DraggingOffset { get { return m_TouchBehaviour.DraggingOffset; } } 
    public TouchHandler.Priority TouchPriority { get { return m_TouchPriority; } }
    public TouchBehaviour.eAxis LockAxis {
        get { return m_TouchBehaviour.LockAxis; }
        set { m_TouchBehaviour.LockAxis = value; }
    }
    #endregion

    #region MonoBehaviour
    // ========================= MonoBehaviour ============================
    protected void Awake() {
        RegisterTouchableComponent();

        // Assigning the field to its own property runs the setter, so InitBehaviour builds the
        // behaviour for the serialized type and applies the lock axis.
        TouchBehaviourType = m_TouchBehaviourType;
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        UnregisterTouchableComponent();
    }

    #endregion

    #region ITouchable
    // ========================= ITouchable ============================
    public bool OnTouchBegan( TouchEvent evt ) {
        // An inactive controller returns false without notifying observers or reaching the
        // behaviour.
        if ( m_IsActive == false ) { return false; }

        // Observers are notified before the behaviour handles the event, so for a flick TouchEnded
        // is sent ahead of SUCCESS or FAIL.
        NotifyObservers( TouchableComponent.TouchableComponentState.TouchBegan );

        return m_TouchBehaviour.OnTouchBegan( evt );
    }

    public void OnTouchMoved( TouchEvent evt ) {
        if ( m_IsActive == false ) { return; }
        NotifyObservers( TouchableComponent.TouchableComponentState.TouchMoved );

        m_TouchBehaviour.OnTouchMoved( evt );
    }

    public void OnTouchEnded( TouchEvent evt ) {
        if ( m_IsActive == false ) { return; }
        NotifyObservers( TouchableComponent.TouchableComponentState.TouchEnded );

        m_TouchBehaviour.OnTouchEnded( evt );
    }
    #endregion


    /// <summary>
    /// Called by behaviours such as FlickBehaviour to pass their outcome to this controller's
    /// observers.
    /// </summary>
    public virtual void Notify( eTouchBehaviourSuccessEvent touchBehaviourSuccessEvent ) {
        NotifyObservers( touchBehaviourSuccessEvent );
    }



    protected void InitBehaviour() {
        switch ( m_TouchBehaviourType ) {
            case eTouchBehaviour.Drag: m_TouchBehaviour = new DragBehaviour( this ); break;
            // Crank and Swipe have no dedicated behaviour and use the standard one.
            case eTouchBehaviour.Crank: m_TouchBehaviour = new TouchBehaviour( this ); break;
            case eTouchBehaviour.CrankFlick: m_TouchBehaviour = new CrankFlickBehaviour( this ); break;
            case eTouchBehaviour.Swipe: m_TouchBehaviour = new TouchBehaviour( this ); break;
            case eTouchBehaviour.Flick: m_TouchBehaviour = new FlickBehaviour( this ); break;
            case eTouchBehaviour.DragLimited: m_TouchBehaviour = new DragLimitedBehaviour( this ); break;
            case eTouchBehaviour.CircleAnywhere: m_TouchBehaviour = new CircleAnywhereBehaviour( this ); break;
            // Standard and any unlisted value fall back to the base behaviour.
            default: m_TouchBehaviour = new TouchBehaviour( this ); break;
        }

        InitValues();
    }

    protected virtual void InitValues() {
        m_TouchBehaviour.LockAxis = m_LockAxis;
    }

    #region TOUCHABLE_COMPONENT
    // =========================== TOUCHABLE_COMPONENT ========================
    private void RegisterTouchableComponent() {
        m_TouchableComponent = new TouchableComponent( this, true );
        m_TouchableComponent.RegisterTouchComponent( m_TouchPriority );
        m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowTouches;
        m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultiTouch;
    }

    /// <summary>
    /// The null check and reset make a second call, or one without registration, do nothing.
    /// </summary>
    private void UnregisterTouchableComponent() {
        if ( m_TouchableComponent != null ) {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }
    #endregion
}
