using UnityEngine;

/// <summary>
/// Defines a tool that assemble on the dessert pile
/// </summary>
public class Assemblable : SubjectObserver {
    
    // Enums
    public enum eMoveDirection      { UP, DOWN }

    // Constants
    protected const float MOVE_DISTANCE_THRESHOLD = 10f;

    // References
    public BakingTouchableObject m_touchableObject;

    // Control
    protected Vector3 m_LastTouchedPosition;
    /// <summary>
    /// Fields here are not used by the empty handlers of this base class.
    /// </summary>
    protected bool m_IsAssembling                       = false;
    private float m_MinDessertPartExtents;
    private Vector3 m_DessertPartExtents;
    
    // Setup
    public Assemblable.eMoveDirection m_MoveDirection   = Assemblable.eMoveDirection.DOWN;

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start() { }

    /// <summary>
    /// Notify observers
    /// </summary>
    /// <param name="subject"></param>
    /// <param name="args"></param>
    public override void OnNotify(ISubject subject, object args) { }

    public virtual void Reset() { }

    /// <summary>
    /// Touch began.
    /// </summary>
    /// <param name="position">Position.</param>
    protected virtual void OnTouchBegan(Vector3 position)
    {
    }
    
    /// <summary>
    /// Touch ended.
    /// </summary>
    /// <param name="position">Position.</param>
    protected virtual void OnTouchEnded(Vector3 position)
    {
    }
}
