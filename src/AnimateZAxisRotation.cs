using UnityEngine;
/// <summary>
/// Rotates the object around its local Z axis, either by speed or over a fixed time.
/// </summary>
public class AnimateZAxisRotation : MonoBehaviour
{
	[SerializeField] private bool m_StartOnAwake;
	[SerializeField] private bool m_Clockwise;
	[SerializeField] private bool m_ContinuousRotation;
	[SerializeField] private int m_NumbOfFullRotations;

	[SerializeField] private bool m_RelativeRotation = true;

	[SerializeField] private float m_RotationAngle;

	[SerializeField] private bool m_UseFixedTime;
	[SerializeField] private float m_AnimationTime = 1.0f;
	[SerializeField] private float m_AnimationSpeed = 1.0f;

	private bool m_IsAnimating;

	private float m_CurrentRotationAngle;
	
	private Vector3 m_StartingEulerAngle;

	/// <summary>
	/// Receives the object that finished rotating.
	/// </summary>
	public delegate void RotationCompleteDelegate (GameObject animatedObject);
	private RotationCompleteDelegate m_RotationCompleteDelegate;

	// Properties

	public bool IsAnimating { get { return m_IsAnimating; } }

	public float RotationAngle 
	{ 
		get
		{
			return m_RotationAngle;
		}
		set
		{
			m_RotationAngle = value;

			// override the animation speed
			m_AnimationSpeed = 1.0f;

			// reset to the original state
			transform.localEulerAngles = m_StartingEulerAngle;

			// caculate the rotation angle
			SetRotatingAngle( );
		}
	}

	// ===== Public Functions

	/// <summary>
	/// Cache the starting rotation and compute the rotation angle
	/// </summary>
	protected void Awake()
	{
		// cache
		m_StartingEulerAngle = transform.localEulerAngles;
		
		// check to see if the user want to start the animation on awake
		if (m_StartOnAwake) 
		{
			m_IsAnimating = true;
		}

		// caculate the rotation angle
		SetRotatingAngle( );
	}
	
	/// <summary>
	/// Rotates the object while it is animating
	/// </summary>
	protected void Update()
	{
		if (m_IsAnimating)
		{
			// get the current state
			Vector3 eulerAngle = transform.localEulerAngles;

			// rotate the object
			float rotationAngle = (Time.deltaTime * m_AnimationSpeed) ;

			// Continuous rotation never counts down, so it never stops or fires the completion
			// delegate.
			if(m_ContinuousRotation == false)
			{
				// see if we are done animating
				m_CurrentRotationAngle -= Mathf.Abs(rotationAngle);
				if (m_CurrentRotationAngle <= 0.0f)
				{
					m_IsAnimating = false;

					// account for the overrage, we move the remaing amount
					if( rotationAngle >= 0.0f )
					{
						// The remaining angle is zero or negative here, so adding it trims the
						// last step. Example: 3 degrees left, step 5 gives -2, so the step becomes
						// 3.
						rotationAngle = rotationAngle + m_CurrentRotationAngle;
					}
					else
					{
						// Mirror of the case above for a negative (clockwise) step.
						rotationAngle = rotationAngle - m_CurrentRotationAngle;
					}

				}
			}

			// set the new state
			eulerAngle.z += rotationAngle;
			transform.localEulerAngles = eulerAngle;

			// call the event done once the final step is applied
			if (m_IsAnimating == false)
			{
				RotationObjectEnd (gameObject);
			}
		}
	}

	/// <summary>
	/// Starts the rotation from the starting state.
	/// </summary>
	/// <param name="completeDelegate">Called when the rotation completes.</param>
	public void Animate(RotationCompleteDelegate completeDelegate)
	{
		// show the beginning of the animation
		ShowAnimationStart();

		// undo the direction sign so it is not applied twice, then recompute the angle
		if( m_Clockwise )
		{
			m_AnimationSpeed *= -1.0f;
		}
		SetRotatingAngle( );

		// The delegate is set after ShowAnimationStart, so it only hears about this run.
		m_IsAnimating = true;
		m_RotationCompleteDelegate = completeDelegate;
	}
	
	/// <summary>
	/// Caculate the rotation angle if the animation is fixed to a speed
	/// </summary>
	private void SetRotatingAngle()
	{
		m_CurrentRotationAngle = m_RotationAngle;

		// See if we are using a fixed animation time
		if( m_UseFixedTime )
		{
			if( m_ContinuousRotation )
			{
				// a full rotation = 360 degs
				m_AnimationSpeed = 360.0f / m_AnimationTime;
			}
			else
			{
				// get the real angle that we have to rotate
				if(m_RelativeRotation == false)
				{
					// get the current z
					float currEulerZ = transform.localEulerAngles.z;

					// make sure we have a positive angle in the range 0-360
					while(m_CurrentRotationAngle < 0.0f || m_CurrentRotationAngle > 360.0f)
					{
						if(m_CurrentRotationAngle < 0.0f) m_CurrentRotationAngle += 360.0f;
						else m_CurrentRotationAngle -= 360.0f;
					}

					// caculate the diff
					float updatedCurrentAngle = m_CurrentRotationAngle;
					if(m_Clockwise)
					{
						// Clockwise lowers Z. Example: from 30 to 300 is 30 + (360 - 300) = 90
						// degrees.
						if(updatedCurrentAngle > currEulerZ)
						{
							// wrap around 360, a full circle is 360 degrees
							m_CurrentRotationAngle = (currEulerZ + (360.0f - updatedCurrentAngle));
						}
						else
						{
							m_CurrentRotationAngle = (currEulerZ - updatedCurrentAngle);
						}  
					}
					else
					{
						// Counterclockwise raises Z. Example: from 300 to 30 is 60 + 30 = 90
						// degrees.
						if(currEulerZ > updatedCurrentAngle)
						{
							// wrap around 360, a full circle is 360 degrees
							m_CurrentRotationAngle = ((360.0f - currEulerZ) + updatedCurrentAngle);
						}
						else
						{
							m_CurrentRotationAngle = (updatedCurrentAngle - currEulerZ);
						}
					}
					
					// add in the full rotations
					m_CurrentRotationAngle += ( m_NumbOfFullRotations * 360.0f );
				}

				// caculate the animation speed
				m_AnimationSpeed = m_CurrentRotationAngle / m_AnimationTime;
			}
		}
		// The sign of the speed carries the direction, and the remaining angle is kept positive
		// for the countdown in Update.
		if( m_Clockwise )
		{
			m_AnimationSpeed *= -1.0f;
		}
		// make sure we have a positive value
		m_CurrentRotationAngle = Mathf.Abs( m_CurrentRotationAngle );
	}
	
	/// <summary>
	/// If we animate for the duration, this function takes the objects
	/// from the intial to the end state
	/// </summary>
	public void ShowAnimationEnd()
	{
		// set to the end rotation
		float endZ = m_RotationAngle;
		if( m_RelativeRotation )
		{
			endZ = m_StartingEulerAngle.z + Mathf.Sign( m_AnimationSpeed ) * Mathf.Abs( m_RotationAngle );
		}
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, endZ);
	}

	/// <summary>
	/// Sets the unit back to the original state.
	/// </summary>
	public void ShowAnimationStart()
	{
		transform.localEulerAngles = m_StartingEulerAngle;
	}

	private void RotationObjectEnd(GameObject animatedObj)
	{
		RotationCompleteDelegate completeDelegate = m_RotationCompleteDelegate;

		// reset
		m_RotationCompleteDelegate = null;

		// call the event end
		if (completeDelegate != null)
		{
			// Cleared before the call, so each Animate request gets at most one callback.
			completeDelegate (animatedObj);
		}
	}
}
