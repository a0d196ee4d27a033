using UnityEngine;

public class CrankFlickBehaviour : TouchBehaviour 
{
	//Defines which direction the crank should be rotating. Clockiwise or counter clockwise
	public enum eRotationDirection
	{
		CLOCKWISE = 0,
		COUNTER_CLOCKWISE,
	}

	//NOTE Angle means real angle not arc length.
	protected const float DEFAULT_ANGLE_FOR_COMPLETION	= 135f;					//NOTE Note that this angle measurement to complete is from the angles retrieved from the list of times item was clicked
	public const float MOVING_DISTANCE_THRESHOLD		= 2f;					//were finger has to move at least this much to be calculated
	protected const float MAX_FLICK_TIME				= 2f;					//must complete rotatation to totalAngle before this amount of time

	protected float m_TimeLength						= 0f;					//How long did crank flick take
	protected float m_TotalAngleAccumulated				= 0f;					//Keep track of total angle accumulated
	public eRotationDirection m_RotationDirection		= eRotationDirection.CLOCKWISE;		//clockwise or counter clockwise. clockwise by default

	private float m_LastAngle							= 0f;	

	//Position RELATIVE to crank. If no CenterPosition is specified, this will be set to the prefab center position
	protected Vector3 m_CenterPosition					= Vector3.zero;		// z = 0

	protected float m_TotalAngleForCompletion			= DEFAULT_ANGLE_FOR_COMPLETION;		//total angle di victory. Depends on where the flipping point is.
	private Vector3 m_LastWorldPosition					= Vector3.up;


	#region Properties
	//Set the Angle ForCompletion
	public float TotalAngleForCompletion
	{
		set { m_TotalAngleForCompletion = value; }
	}

	//Set the Center position
	public Vector3 CenterPosition
	{
		set { m_CenterPosition = value; }
	}
	#endregion

	public CrankFlickBehaviour(TouchController touchController) :
		base(touchController)
	{
	}

	#region Event Handlers

	//On touch began
	public override bool OnTouchBegan(TouchEvent evt)
	{
		//Reset variables
		m_TimeLength = 0f;
		m_TotalAngleAccumulated			= 0f;
		//Determine a reference point for rotation angle calculation
		m_LastWorldPosition  = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0f));
		m_LastAngle			= GetAngle(m_LastWorldPosition);

		return base.OnTouchBegan(evt);
	}
	

	public override void OnTouchMoved(TouchEvent evt)
	{
		//Update total frame time
		m_TimeLength += evt.deltaTime;
		
		//NOTE Calculations are made with the last world position and the current world position
		Vector3 currentWorldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, .0f));;
		currentWorldPosition.z = 0f;
		//-------------------------------------If current position is not that much different from last position-----------}
		//The user needs to rotate the crank by moving his finger MOVING_DISTANCE_THRESHOLD amount per call. Otherwise don't calculate the new angle
		//also don't calculate anything if the finger went to the opposite direction
		if (Vector3.Distance(m_LastWorldPosition, currentWorldPosition) < MOVING_DISTANCE_THRESHOLD || 
		   (IsRotatingCounterClockwise(m_CenterPosition, m_LastWorldPosition, currentWorldPosition) && m_RotationDirection == eRotationDirection.CLOCKWISE) ||
		   (!IsRotatingCounterClockwise(m_CenterPosition, m_LastWorldPosition, currentWorldPosition) && m_RotationDirection == eRotationDirection.COUNTER_CLOCKWISE))
		{
			//Skip calculation if current position is not far enough
			m_LastAngle			= GetAngle(currentWorldPosition);
			m_LastWorldPosition = currentWorldPosition;
			return;
		}

		//-------------------------------Calculate total angles-------------------------------------------------------}
		//Update last world point for the next reference point
		m_LastWorldPosition = currentWorldPosition;

		//Get angle that user moved relevant to the crank object               
		float currentAngle	= GetAngle(currentWorldPosition);
		
		//return shortest angle between -180 and 180. So then we can compare where he went forwards / backwards
		float deltaAngle		= Mathf.DeltaAngle(m_LastAngle, currentAngle);
		// Mathf.DeltaAngle wraps across ±180, e.g. 170 to -170 gives 20, not -340.
		AddTotalAngle(deltaAngle);
		
		//Update angle
		m_LastAngle			= currentAngle;
		
		base.OnTouchMoved(evt);
	}

	public override void OnTouchEnded(TouchEvent evt)
	{
		base.OnTouchEnded(evt);

		m_TimeLength += evt.deltaTime;

		if (IsCrankFlickSucceded())
		{
			m_TouchController.Notify(TouchController.eTouchBehaviourSuccessEvent.SUCCESS);
		}
		else
		{
			m_TouchController.Notify(TouchController.eTouchBehaviourSuccessEvent.FAIL);
		}
	}
	#endregion

	#region Protected methods
	
	//Check for success and fail cases
	protected virtual bool IsCrankFlickSucceded()
	{
		// Success needs both: the whole gesture, moves and release, within 2 seconds, and at least
		// the required angle turned.
		return m_TimeLength <= MAX_FLICK_TIME && m_TotalAngleAccumulated >= m_TotalAngleForCompletion;
	}

	protected virtual void AddTotalAngle(float deltaAngle)
	{
		// Absolute values are summed, so every counted step adds progress.
		m_TotalAngleAccumulated += Mathf.Abs(deltaAngle);
	}
	
	//Get the angle of the direction from the center
	private float GetAngle(Vector3 worldPosition)
	{
		Vector3 direction = GetDirection(worldPosition);
		// 57.29578 converts radians to degrees; the result lies in -180 to 180.
		return 57.29578f * Mathf.Atan2(direction.y, direction.x);
	}
	
	//Calculates Direction relative to worldPosition
	private Vector3 GetDirection(Vector3 worldPosition)
	{
		Vector3 normalizedDirection = worldPosition - m_CenterPosition;
		// Depth is dropped so only the on-screen direction from the centre counts.
		normalizedDirection.z = 0f;
		return normalizedDirection.normalized;
	}

	
	/// <summary>
	/// Determines whether or not the rotation will be counterclockwise.
	/// </summary>
	protected virtual bool IsRotatingCounterClockwise(Vector3 a, Vector3 b, Vector3 c)
	{
		//calculate distance of c away from ac line, negative = clockwise, positive = counterclockwise.	
		float k = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x); 
		// Positive means c lies counterclockwise of the line a to b about a; collinear points
		// count as clockwise.
		return k > 0;
	}
	#endregion
}
