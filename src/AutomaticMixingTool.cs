using UnityEngine;

/// <summary>
/// Mixing tool that scales each drag's angle by SPEED_MULTIPLIER, so stirring counts 1.5 times the
/// real rotation. Example: 10 degrees moved counts as 15.
/// </summary>
public class AutomaticMixingTool : MixingTool
{
	protected const float SPEED_MULTIPLIER = 1.5f;

	protected override void OnToolTouchMoved()
	{
		float angle = GetAngle(base.m_TouchableObject.transform.position);
		float num = Mathf.DeltaAngle(m_LastAngle, angle);
		float f = Mathf.PI / 180f * angle;
		Vector3 normalized = new Vector3(Mathf.Cos(f), Mathf.Sin(f), 0f);
		Vector3 lhs = new Vector3(m_MixtureVolume.m_Volume.position.x, m_MixtureVolume.m_Volume.position.y, base.transform.position.z);
		float num2 = Vector3.Distance(lhs, base.m_TouchableObject.transform.position);
		float distance = m_MaxMixingDistance - m_OffSetFromBorder;
		CalculatedEllipticalMovement(lhs, ref distance);
		// Clamps the handle onto the edge of the allowed area along its current angle, so it
		// cannot leave the mixture.
		if (num2 > distance)
		{
			base.m_TouchableObject.transform.position = lhs + normalized * distance;
		}
		m_LastAngle = angle;
		if (m_MixOnMovement)
		{
			OnMixing(num, m_TouchableObject.DeltaTime);
		}
		NotifyObservers(MixingToolController.eMixingEvent.Mixing);
	}

	protected override void OnMixing(float deltaAngle, float deltaTime)
	{
		// A zero or negative frame time is skipped to avoid dividing by zero when computing
		// angular velocity.
		if (!(deltaTime <= 0f))
		{
			float angularVelocity = deltaAngle * 1.5f / deltaTime;
			AddTotalAngle(Mathf.Abs(deltaAngle * 1.5f));
			m_Mixture.Mix(angularVelocity, deltaAngle * 1.5f, MixedRatio);
		}
	}
}
