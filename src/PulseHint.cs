/*
 * Records the current local scale as the pulse's base every time pulsing starts.
 */
using UnityEngine;

public class PulseHint : BakingPulseHint
{
	public override void StartPulsing(bool forcePulsing, bool withDelay)
	{
		m_InitialScale = base.transform.localScale;
		base.StartPulsing(forcePulsing, withDelay);
	}
}
