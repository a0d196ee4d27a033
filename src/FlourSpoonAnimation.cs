/*
 * Plays a spoon's flour drop frame by frame. The spoon moves toward the target, tilts during part
 * of the drop and fades its sprites near the end.
 */
using System.Security;
using UnityEngine;
using System;

public class FlourSpoonAnimation : SpoonAnimation {

	[Range(0,1)]
	[SerializeField]
	protected float m_XMovementPercentage = 0.25f;

	[Range(0,1)]
	[SerializeField]
	protected float m_RotationStartPercentage = 0.18f;

	[SerializeField]
	[Range(0,1)]
	protected float m_RotationEndPercentage = 0.28f;

	[SerializeField]
	protected float m_RotationAmount = 45f;

	protected override void UpdateDrop(){

		m_CurrentTime += Time.deltaTime;
		float ratio = InterpolationAnimation.GetInterpolationRatio(0f, m_DropTime, m_CurrentTime, m_FadeType);

		// Mathf.Lerp clamps its factor, so with the default 0.25, x reaches the target at ratio
		// 0.25 and then holds. y uses the full ratio to reach the target height plus m_DropOffset.
		m_Asset.position = new Vector3(Mathf.Lerp(m_StartDropPosition.x, m_TargetPosition.x, ratio / m_XMovementPercentage), Mathf.Lerp(m_StartDropPosition.y, m_TargetPosition.y + m_DropOffset, ratio), m_Asset.position.z);

		// Between 0.18 and 0.28, the tilt rises linearly to m_RotationAmount. At 0.23 that gives
		// 0.5 × 45 = 22.5 degrees. Outside that window, the last angle set remains.
		if(ratio >= m_RotationStartPercentage && ratio <= m_RotationEndPercentage){
			m_Asset.localRotation = Quaternion.Euler(new Vector3(0f, 0f, (ratio - m_RotationStartPercentage) / (m_RotationEndPercentage - m_RotationStartPercentage) * m_RotationAmount));
		}

		if(ratio >= m_FadeDropPourcentage){
			// This factor multiplies the current alpha on every frame, so the fade compounds over
			// frames.
			float fadingRatio = Mathf.Clamp01(1f - (ratio-m_FadeDropPourcentage) / (1f - m_FadeDropPourcentage));
			if(m_Sprites != null){
				foreach(BudgeSprite bs in m_Sprites){
					bs.color = new Color(bs.color.r, bs.color.g, bs.color.b, bs.color.a * fadingRatio);
				}
			}
		}

		// OnTargetReached is called once per drop, on the first frame past this time.
		float targetReached = m_DropTime * m_PreStartTime;
		if (!m_TargetReachedNotified && m_CurrentTime >= targetReached) {
			m_TargetReachedNotified = true;
			OnTargetReached();
		}
	}

}
