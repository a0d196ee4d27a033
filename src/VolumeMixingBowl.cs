/*
 * Volume variant that lerps scale and position together across the whole ratio range, instead of
 * splitting the range at one half.
 */
using UnityEngine;


public class VolumeMixingBowl : Volume
{
	protected override void UpdateRatio()
	{
		if (m_Volume != null && !m_IsMixedVolume)
		{
			Transform startingVolumeScale = m_IsTransfering ? m_EmptyTransfer : m_Empty;
			m_Volume.localScale = Vector3.Lerp(startingVolumeScale.localScale, m_Full.localScale, m_Ratio);
			m_Volume.position = Vector3.Lerp(startingVolumeScale.position, m_Full.position, m_Ratio);
		}
	}
}
