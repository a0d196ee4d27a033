/*
 * After the base texture update, this reapplies renderer ratio tiling when that component is
 * present. It then hands the canvas texture and the main texture's scale to the hint.
 */
using UnityEngine;

public class IcingCanvas : RevealingCanvas
{
	protected override void UpdateCanvasTexture()
	{
		base.UpdateCanvasTexture();

		if(m_Renderer != null && m_Renderer.GetComponent<RendererRatioToUV>() != null)
		{
			m_Renderer.GetComponent<RendererRatioToUV>().ApplyTiling();
		}

		if(m_Hint != null)
		{
			m_Hint.SetTexture(m_CanvasTexture, m_Renderer.material.GetTextureScale("_MainTex"));
		}
	}
}
