/*
 * Moves a mixing tool around the mixture centre in response to touch. On each move it keeps the
 * tool inside a possibly elliptical radius and records the angle swept since the last move. When
 * mixing on movement is enabled, that angle is scaled by 1.5 and passed to the mixture as an angle
 * and an angular velocity.
 */
using UnityEngine;

public class AutomaticMixingTool : MixingTool
{
	protected const float SPEED_MULTIPLIER = 1.5f;

	protected override void OnToolTouchMoved()
	{
		float angle = GetAngle(base.m_TouchableObject.transform.position);
		float deltaAngle = Mathf.DeltaAngle(m_LastAngle, angle);
		float radians = Mathf.PI / 180f * angle;
		Vector3 normalDirection = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0f);
		// The centre takes the tool's own z, so the distance and the clamp are measured in the
		// tool's plane.
		Vector3 clampedMixtureCenter = new Vector3(m_MixtureVolume.m_Volume.position.x, m_MixtureVolume.m_Volume.position.y, base.transform.position.z);
		float distance = Vector3.Distance(clampedMixtureCenter, base.m_TouchableObject.transform.position);
		float maxDistance = m_MaxMixingDistance - m_OffSetFromBorder;
		// maxDistance is passed by ref, so this call may change the clamp radius before it is
		// compared with the distance.
		CalculatedEllipticalMovement(clampedMixtureCenter, ref maxDistance);
		if (distance > maxDistance)
		{
			base.m_TouchableObject.transform.position = clampedMixtureCenter + normalDirection * maxDistance;
		}
		m_LastAngle = angle;
		if (m_MixOnMovement)
		{
			OnMixing(deltaAngle, m_TouchableObject.DeltaTime);
		}
		NotifyObservers(MixingToolController.eMixingEvent.Mixing);
	}

	protected override void OnMixing(float deltaAngle, float deltaTime)
	{
		// A zero or negative frame time is skipped because it would divide by zero. Example:
		// deltaAngle 10 over 0.02 s gives 10*1.5/0.02 = 750 degrees per second.
		if (!(deltaTime <= 0f))
		{
			float angularVelocity = deltaAngle * SPEED_MULTIPLIER / deltaTime;
			AddTotalAngle(Mathf.Abs(deltaAngle * SPEED_MULTIPLIER));
			m_Mixture.Mix(angularVelocity, deltaAngle * SPEED_MULTIPLIER, MixedRatio);
		}
	}
}
