/*
 * Keeps the animated renderers under m_AnimationObject tinted to match the mixture. Awake collects
 * every child Renderer once and switches each material to the icing shader. Each tint update from
 * the base mixture then pushes highlight, base and outline colours, all derived from the average
 * tint, into those materials.
 */
using UnityEngine;

public class BlenderBowlContent : DynamicLiquidSolidMixture
{
	public GameObject m_AnimationObject;

	private Renderer[] m_AnimationRenderer;

	protected override void Awake()
	{
		base.Awake();
		if (m_AnimationObject != null)
		{
			m_AnimationRenderer = m_AnimationObject.GetComponentsInChildren<Renderer>();
			if (m_AnimationRenderer != null)
			{
				foreach (Renderer renderer in m_AnimationRenderer)
				{
					if (renderer.material != null)
					{
						renderer.material.shader = Shader.Find("Budge Studios/Icing");
					}
				}
			}
		}
	}

	public override void UpdateContentAverageTint(float liquidRatio, float solidRatio, Color averageTint)
	{
		base.UpdateContentAverageTint(liquidRatio, solidRatio, averageTint);
		if (m_AnimationRenderer != null)
		{
			foreach (Renderer renderer in m_AnimationRenderer)
			{
				if (renderer.material != null)
				{
					// The highlight is the tint lightened by 0.2 and the outline is the tint
					// darkened by 0.2, so the two sit on either side of the base colour.
					renderer.material.SetColor("_HighlightColor", ColorExtensions.Lighten(averageTint, 0.2f));
					renderer.material.SetColor("_BaseColor", averageTint);
					renderer.material.SetColor("_OutlineColor", ColorExtensions.Darken(averageTint, 0.2f));
				}
			}
		}
	}
}
