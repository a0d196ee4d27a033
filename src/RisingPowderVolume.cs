/*
 * Moves a volume between its empty and full reference transforms and fades its material colour.
 * SetColor arms a fade that Update advances on each unpaused frame, changing only RGB while
 * keeping the material's current alpha. Awake stores the starting colour so that ResetColor can
 * restore it. CopyFrom copies the shader colours from another volume, then hides that volume's
 * renderer.
 */
using UnityEngine;

public class RisingPowderVolume : Volume
{
	#region Variables / Properties

	private Color m_OriginalColor;
	private Color m_CurrentColor;
	private Color m_NewColor;
	private bool m_UpdateColor;
	private float m_CurrentLerpT;
	private float m_ColorChangeTime = 1;

	#endregion

	#region Main Methods

	protected override void Awake ()
	{
		base.Awake ();

		m_OriginalColor = m_Volume.renderer.material.color;
	}

	protected virtual void Update()
	{
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		UpdateColor();
	}

	public virtual void CopyFrom(Volume volume)
	{
		if (m_Volume != null && volume != null)
		{
			Material otherMat = volume.m_Volume.renderer.material;

			if (m_Volume.renderer.material.HasProperty("_BaseColor") && otherMat.HasProperty("_BaseColor"))
			{
				m_Volume.renderer.material.SetColor("_BaseColor", otherMat.GetColor("_BaseColor"));
			}

			if (m_Volume.renderer.material.HasProperty("_HighlightColor") && otherMat.HasProperty("_HighlightColor"))
			{
				m_Volume.renderer.material.SetColor("_HighlightColor", otherMat.GetColor("_HighlightColor"));
			}

			if (m_Volume.renderer.material.HasProperty("_OutlineColor") && otherMat.HasProperty("_OutlineColor"))
			{
				m_Volume.renderer.material.SetColor("_OutlineColor", otherMat.GetColor("_OutlineColor"));
			}

			volume.m_Volume.renderer.enabled = false;
		}
	}

	public virtual void UpdateRising(float ratio)
	{
		if (m_Volume != null)
		{
			// Ratio 0 gives the empty transform and 1 the full one; Vector3.Lerp clamps, so values
			// outside 0..1 stop at the ends.
			m_Volume.localScale = Vector3.Lerp(m_Empty.localScale, m_Full.localScale, ratio);
			m_Volume.position = Vector3.Lerp(m_Empty.position, m_Full.position, ratio);
		}
	}

	public virtual void SetColor(Color newColor, float changeTime)
	{
		m_ColorChangeTime = changeTime;

		// The fade starts from the material's colour at the moment of the call.
		m_CurrentColor = m_Volume.renderer.material.color;
		m_NewColor = newColor;

		m_UpdateColor = true;
	}

	public void ResetColor()
	{
        m_Volume.renderer.material.color = m_OriginalColor;
    }

	private void UpdateColor()
	{
        if (m_UpdateColor)
		{
			// Only its alpha is used, so the fade leaves transparency untouched.
			Color currentAlpha = m_Volume.renderer.material.color;

			m_Volume.renderer.material.color = new Color(Mathf.Lerp(m_CurrentColor.r, m_NewColor.r, m_CurrentLerpT), Mathf.Lerp(m_CurrentColor.g, m_NewColor.g, m_CurrentLerpT), Mathf.Lerp(m_CurrentColor.b, m_NewColor.b, m_CurrentLerpT), currentAlpha.a);

			// A changeTime of 0 makes this step infinite, finishing the fade on its first frame.
			m_CurrentLerpT += Time.deltaTime / m_ColorChangeTime;

			// Snaps to the exact target colour and resets the progress, ready for the next
			// SetColor.
			if (m_CurrentLerpT >= 1)
			{
				m_Volume.renderer.material.color = new Color(m_NewColor.r, m_NewColor.g, m_NewColor.b, currentAlpha.a);
				m_UpdateColor = false;
				m_CurrentLerpT = 0;
			}
		}
	}

	#endregion
}
