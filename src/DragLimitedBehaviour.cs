using UnityEngine;

public class DragLimitedBehaviour : TouchBehaviour 
{
    public enum eLimitDirection
    {
        NONE = 0,
        POSITIVE,
        NEGATIVE,
    }
    //Events that this controller can send out
    public enum eDragEvent
    {
        HitTarget = 0,				//When affector has reached the end. Can be goal reached or num attempts failed SUCCESS OR FAIL
        MoveTowardTarget,			//When direction of movement was TOWARD the target. Move object with finger
        Pause,						//When direction of movement is AWAY from target. Then we should pause the pouring.
    }
    //Sort of just an arbitrary "threshold" as in how close to the target will we still count as reaching the target
    private const float HIT_TARGET_THRESHOLD = 1f;

    protected Vector3		m_TargetPosition;
    protected bool			m_HitTarget					= false;			//Did the affector hit the end position?
    protected float			m_TotalDistanceToTarget		= 0f;				//Autonomously changed depending on initial distance between the first finger position
    protected bool			m_PositionSet				= false;			// Has the target position been set?
    protected float         m_CompletionPercentage      = 0;
    protected Vector2       m_StartingDirection;
    protected bool          m_HitOnLeaveAngle           = false;
    protected bool          m_IsDraggable               = true;

    public bool IsDraggable
    {
        get { return m_IsDraggable; }
        set { m_IsDraggable = value; }
    }

	//How far away start from position will STILL be counted (think of it like an infinite cone, not a straight line)
	protected float m_Angle = 90f;
    private float m_HalfAngle = 45f;
    protected float m_HitTargetThreshold = HIT_TARGET_THRESHOLD;

	#region Setters/Getters
	//Set the target position
	public Vector3 TargetPosition
	{
		set 
        { 
            m_TargetPosition = value; 
            // A new target clears the start state, so the next touch-begin measures distance and
            // direction again.
            m_PositionSet = false;          // Reset this: reset initial values for directions
            m_HitTarget = false;
        }
	}

    public float HitTargetThreshold
    {
        get { return m_HitTargetThreshold; }
        set { m_HitTargetThreshold = value; }
    }

    //Angle at which an thing is counted as hitting the target. Divided by 2 for positive and negative
    public float Angle
    {
        set 
        {
            m_Angle = value;
            // The full cone is split evenly on both sides of the start direction; e.g. 90 gives 45
            // each side.
            m_HalfAngle = m_Angle / 2; 
        }
    }

    //Completion percentage. numbers closes to 1 mean more complete. numbers closer to 0 mean closer to the start
    public float CompletionPercentage
    {
        get { return m_CompletionPercentage; }
    }

    //Return whether the affector has hit its target or not
    public bool HitTarget
    {
        get { return m_HitTarget; }
    }

    public bool HitOnLeaveAngle
    {
        get { return m_HitOnLeaveAngle; }
        set { m_HitOnLeaveAngle = value; }
    }
	#endregion

    public DragLimitedBehaviour(TouchController touchController) :
        base(touchController)
    {
        // The draggable flag is copied once at construction; later changes to the controller do
        // not carry over.
        IsDraggable = touchController.IsDraggable;
    }
	#region Events

	//Handle when touch begins
	public override bool OnTouchBegan (TouchEvent evt)
	{
        if (!m_IsDraggable)
            return false;

        Vector3 touchWorldPosition = GetWorldPosition(evt.position);

        m_DraggingOffset = m_TouchController.transform.position -
                           new Vector3(touchWorldPosition.x,
                                       touchWorldPosition.y,
                                       m_TouchController.transform.position.z);
        //Calculate distance from target position if we haven't calculated it before
		if (!m_PositionSet)
		{
            // Distance and direction are measured once per target, so later touches resume
            // progress instead of restarting it.
            m_TotalDistanceToTarget = (ToVector2(m_TargetPosition) - ToVector2(m_TouchController.transform.position)).magnitude;
            m_StartingDirection = (ToVector2(m_TargetPosition) - ToVector2(m_TouchController.transform.position)).normalized;
            m_CompletionPercentage = 0;
			m_PositionSet = true;
		}

		return base.OnTouchBegan(evt);
	}

	//Handle when ++we have touched
	public override void OnTouchMoved(TouchEvent evt)
	{
		// Once the target is hit, moves are ignored until a new TargetPosition is set.
		if (evt.deltaTime <= 0f || m_HitTarget || !m_IsDraggable)
		{ 
			return;		
		}

		// The offset is added so the test uses where the object would be, not where the finger is.
		Vector3 touchWorldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, m_TouchController.transform.position.z));


		touchWorldPosition += m_DraggingOffset;

        float angle = Vector2.Angle(m_StartingDirection, (ToVector2(m_TargetPosition) - ToVector2(touchWorldPosition)).normalized);
        // The move counts only if the direction to the target stays within half the cone of the
        // start direction.
        bool hitAngle = angle < m_HalfAngle;


        float currentDistanceToTarget = (ToVector2(m_TargetPosition) - ToVector2(m_TouchController.transform.position)).magnitude;
        // E.g. 10 units at start and 4 left gives 0.6. A start distance of 0 divides by zero.
        m_CompletionPercentage = 1 - currentDistanceToTarget / m_TotalDistanceToTarget;

        // If the user moved outside of the allowed angle, but the affector is still allowed to move inside the allowed angle
        if (!hitAngle && m_HitOnLeaveAngle)
        {
            // Calculate distance from the finger touch point to the projection point of the current position projected on the line that goes to the target
            Vector2 original = ToVector2(m_TouchController.transform.position - touchWorldPosition);
            // Projects the finger offset onto the line toward the target, so the object moves only
            // along that line.
            float distanceMagnitudeFromTouchToProjectionPoint = Mathf.Cos(GetAngle(touchWorldPosition) * Mathf.Deg2Rad) * original.magnitude;

            // Get the direction vector, normalized
            Vector2 direction = (m_TargetPosition - m_TouchController.transform.position).normalized;

            Vector2 distanceToProjectionPoint = direction * distanceMagnitudeFromTouchToProjectionPoint;
            // Set the new position
            Vector3 newPosition = m_TouchController.transform.position;
            newPosition.x += distanceToProjectionPoint.x;
            newPosition.y += distanceToProjectionPoint.y;

            float newDistanceToTarget = (ToVector2(m_TargetPosition) - ToVector2(newPosition)).magnitude;
			//Check that the new distance is smaller then the last one  ---IS moving towards target
			if (newDistanceToTarget < currentDistanceToTarget)
			{
                m_TouchController.NotifyObservers(eDragEvent.MoveTowardTarget);
            m_TouchController.transform.position = newPosition;
                base.OnTouchMoved(evt);
            }

            OnHitTarget();
            return;
        }

        // With the default threshold of 1, the target counts as hit only once progress reaches
        // 100%.
        if (m_CompletionPercentage < m_HitTargetThreshold)
        {
            // Calculate distance from the finger touch point to the projection point of the current position projected on the line that goes to the target
            Vector2 original = ToVector2(m_TouchController.transform.position - touchWorldPosition);
            float distanceMagnitudeFromTouchToProjectionPoint = Mathf.Cos(GetAngle(touchWorldPosition) * Mathf.Deg2Rad) * original.magnitude;


            // Get the direction vector, normalized
            Vector2 direction = (m_TargetPosition - m_TouchController.transform.position).normalized;

            Vector2 distanceToProjectionPoint = direction * distanceMagnitudeFromTouchToProjectionPoint;
            // Set the new position

            Vector3 newPosition = m_TouchController.transform.position;
            newPosition.x += distanceToProjectionPoint.x;
            newPosition.y += distanceToProjectionPoint.y;

            float newDistanceToTarget = (ToVector2(m_TargetPosition) - ToVector2(newPosition)).magnitude;
			//Check that the new distance is smaller then the last one  ---IS moving towards target
			if (newDistanceToTarget < currentDistanceToTarget)
			{
                m_TouchController.NotifyObservers(eDragEvent.MoveTowardTarget);
            m_TouchController.transform.position = newPosition;
                base.OnTouchMoved(evt);
            }
        }
        else
        {
            OnHitTarget();
        }
	}

	//Handle when we stop touching
	public override void OnTouchEnded(TouchEvent evt)
	{
        if (!m_IsDraggable)
            return;

        if (!m_HitTarget)
        {
            // Lifting before the target sends Pause so the pour stops; a hit target sends nothing
            // more here.
            m_TouchController.NotifyObservers(eDragEvent.Pause);
            base.OnTouchEnded(evt);
        }
	}

    #endregion

    #region Protected Methods
    protected bool IsPointInBounds(Vector3 point)
    {
        return GetAngle(point) < m_HalfAngle;
    }

	//Get the angle between two directions from center to model and center to position
	protected float GetAngle(Vector3 point)
	{
        Vector3 dir1 = m_TouchController.transform.position - m_TargetPosition;
        Vector3 dir2 = m_TouchController.transform.position - point;

        dir1.z = 0;
        dir2.z = 0;
        // Depth is dropped so the angle is measured in the screen plane only.
        return Vector3.Angle(dir1, dir2);
    }

	protected Vector2 ToVector2(Vector3 original)
	{
        return new Vector2(original.x, original.y);
    }

	protected Vector3 ToVector3(Vector2 original, float z)
	{
		return new Vector3(original.x, original.y, z);
    }

    #endregion

    #region Must be called when the object hits the target
    protected void OnHitTarget()
    {
        // The flag is set before notifying so observers already see HitTarget as true.
        m_HitTarget = true;
        m_TouchController.NotifyObservers(eDragEvent.HitTarget);
    }
    #endregion
}
