/*
 * Knife that jumps straight to each new target ratio while the finger moves toward the target, and
 * always reports CuttingStopped on release.
 */
using UnityEngine;

public class FineKnife : CuttingTool {
	
	protected override void OnToolTouchMoved ()
	{
		base.OnToolTouchMoved ();
		
		if(IsMovingTowardsTarget(m_TouchableObject.LastTouchWorldPosition)) {
			SetTargetRatio(m_TouchableObject.LastTouchWorldPosition);
			MoveTowardsTarget(m_CurrentTargetRatio);
		}		
	}
	
	protected override void OnToolTouchEnded ()
	{
		base.OnToolTouchEnded ();
		NotifyObservers(eCuttingEvents.CuttingStopped);
	}
}
