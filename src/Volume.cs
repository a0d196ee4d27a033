/*
 * Maps a 0..1 ratio onto a content transform between empty and full marker transforms. Below half,
 * the ratio grows the scale from the empty or transfer-empty marker toward full; from half up, it
 * moves the position instead. Setting Ratio or IsTransfering reapplies this unless the volume is
 * flagged as mixed.
 */
using UnityEngine;


public class Volume : MonoBehaviour
{
	protected const float HALF_RATIO = 0.5f;
	public Transform m_Volume;
	
	public Transform m_Full;
	
	public Transform m_Empty;
	
	public Transform m_EmptyTransfer;

	public float m_MixingToolFactor = 1.0f;

	public bool m_IsMixedVolume;
	
	protected float m_Ratio;
	
	protected bool m_IsTransfering;

	public float Ratio
	{
		get
		{
			return m_Ratio;
		}
		set
		{
			m_Ratio = Mathf.Clamp01(value);
			UpdateRatio();
		}
	}
	
	public bool IsTransfering
	{
		get
		{
			return m_IsTransfering;
		}
		set
		{
			m_IsTransfering = value;
			UpdateRatio();
		}
	}

	public bool IsMixedVolume
	{
		get
		{
			return m_IsMixedVolume;
		}
		set
		{
			m_IsMixedVolume = value;
		}
	}
	
	protected virtual void Awake()
	{
		Reset();
	}
	
	public void Reset()
	{
		m_IsTransfering = false;
		Ratio = 0;
	}
	
	protected virtual void UpdateRatio()
	{
		if (m_Volume != null && !m_IsMixedVolume)
		{
			Transform startingVolumeScale = m_IsTransfering ? m_EmptyTransfer : m_Empty;
			if (m_Ratio < HALF_RATIO) //Scale till will full
			{
				// E.g. ratio 0.25 gives a scale halfway to full, and 0.75 moves the volume halfway
				// toward the full position.
				m_Volume.localScale = Vector3.Lerp(startingVolumeScale.localScale, m_Full.localScale, m_Ratio * 2);
			}
			else //Once is full keep moving down
			{
				m_Volume.position = Vector3.Lerp(startingVolumeScale.position, m_Full.position, (m_Ratio - HALF_RATIO) * 2);
			}
		}
	}
}
