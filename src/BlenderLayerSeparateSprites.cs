/*
 * Reveals layer sprites one at a time by enabling their renderers. Update waits
 * m_RevealStartDelay, then enables one layer every m_TimeBetweenReveal seconds until the index
 * passes the last sprite. Show enables all layers at once and forces them to full alpha.
 */
using UnityEngine;

public class BlenderLayerSeparateSprites : BlenderLayer
{
	protected override void Update()
	{
		if (!PauseManager.Instance.IsPaused && m_IsRevealing)
		{
			m_Timer += Time.deltaTime;
			if (!m_DelayComplete)
			{
				if (m_Timer >= m_RevealStartDelay)
				{
					m_DelayComplete = true;
					m_Timer = 0f;
				}
			}
			else if (m_Timer >= m_TimeBetweenReveal)
			{
				RevealLayer(m_LayerIndex);
				m_LayerIndex++;
				// Subtracting instead of zeroing keeps the leftover time, so the surplus from a
				// long frame counts toward the next reveal.
				m_Timer -= m_TimeBetweenReveal;
				if (m_LayerIndex >= m_LayerSprites.Count)
				{
					m_IsRevealing = false;
				}
			}
		}
	}

	public override void Show()
	{
		for (int i = 0; i < m_LayerSprites.Count; i++)
		{
			RevealLayer(i);
			m_LayerSprites[i].color = new Color(m_LayerSprites[i].color.r, m_LayerSprites[i].color.g, m_LayerSprites[i].color.b, 1f);
		}
	}

	protected override void RevealLayer(int index)
	{
		if (index < m_LayerSprites.Count && index >= 0)
		{
			m_LayerSprites[index].renderer.enabled = true;
		}
	}
}
