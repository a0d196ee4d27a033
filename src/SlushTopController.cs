/*
 * Base for components that show a slush top; subclasses override the liquid-ratio hook and tint
 * the top's renderers with one pour color.
 */
using UnityEngine;

public abstract class SlushTopController : MonoBehaviour 
{
	protected Color m_CurrentPourColor = Color.white;
	
	public virtual void UpdateLiquidRatio(float liquidRatio, Color currentColor) {}

	protected virtual void SetColorOnSlushTop(Transform target, Color color)
	{
		if(target != null)
		{
			foreach(Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
			{
				// Only materials that expose _BaseColor are tinted, and each gets a lighter
				// highlight and a darker outline derived from the same color.
				if(renderer.material != null && renderer.material.HasProperty("_BaseColor"))
				{
					renderer.material.SetColor("_BaseColor", color);
					renderer.material.SetColor("_HighlightColor", color.Lighten(0.3f));
					renderer.material.SetColor("_OutlineColor", color.Darken(0.3f));
				}
			}
		}
	}
}
