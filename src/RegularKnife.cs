/*
 * Knife whose drags only raise the target ratio; Update moves it there at m_SlicingVelocity, and
 * each move swings the child m_ToolObject between minus and plus m_Displacement for a sawing
 * motion.
 */
using UnityEngine;

public class RegularKnife : CuttingTool {

	public const float SLICING_REGULAR_KNIFE_VELOCITY = 150;
	public const float SIDE_SLICING_VELOCITY = 200;
	
	public Transform m_ToolObject;
	public float m_SlicingVelocity = SLICING_REGULAR_KNIFE_VELOCITY;
	
	public Vector3 m_Displacement = Vector3.zero;
	public float m_SideSlicingVelocity = SIDE_SLICING_VELOCITY;
	
	protected float m_SideSlicingTime = 0;
	
	public override float AutoCompleteSlicingVelocity {
		get {
			return m_SideSlicingVelocity;
		}
	}

	protected override void Update() {
		base.Update();

		// exit update if paused
		if(PauseManager.Instance.IsPaused)
			return;

		if(m_IsSlicing) {
			// Same ratio-per-frame conversion as the base auto-complete step, but with
			// m_SlicingVelocity and only while slicing.
			float step = m_SlicingVelocity * Time.deltaTime / m_DistanceToTarget;
			
			m_CurrentRatio = Mathf.Clamp(m_CurrentRatio + step, 0 , m_CurrentTargetRatio);
			if(m_CurrentRatio == m_CurrentTargetRatio) {
				OnToolReachedTargetRatio();
			}
			MoveTowardsTarget(m_CurrentRatio);
		}
	}
	
	protected override void OnToolTouchMoved ()
	{
		base.OnToolTouchMoved ();
		//set target ratio
		if(IsMovingTowardsTarget(m_TouchableObject.LastTouchWorldPosition)) {
			SetTargetRatio(m_TouchableObject.LastTouchWorldPosition);
		}
	}
	
	protected override void OnToolMoved ()
	{
		base.OnToolMoved ();
		
		// Distance between the two ends is twice the XY length of m_Displacement.
		float distance = Vector2.Distance(new Vector2(-m_Displacement.x , -m_Displacement.y), 
										  new Vector2(m_Displacement.x, m_Displacement.y));
		
		// Example: displacement (10,0) gives 20 units, which at 200 units/s takes 0.1 s per sweep.
		float duration = distance / m_SideSlicingVelocity;
		
		m_SideSlicingTime += Time.deltaTime;
		// PingPong folds the accumulated time into 0..duration, so the fraction below runs 0 to 1
		// and back.
		float correctedtime = Mathf.PingPong(m_SideSlicingTime, duration);
		
		m_ToolObject.localPosition = Vector3.Lerp(new Vector3(-m_Displacement.x, -m_Displacement.y, m_ToolObject.localPosition.z), 
																			new Vector3(m_Displacement.x, 
																						m_Displacement.y, 
																						m_ToolObject.localPosition.z), 
																			correctedtime/duration);
	}
}
