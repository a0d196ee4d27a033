/*
 * A bowl that forwards oven rising and color changes to its current content, cast to
 * ScalableMixtureInOven on each call. UpdateRise passes a ratio on only when it exceeds the last
 * one it passed. Reset clears that stored ratio and drops the rise back to zero.
 */
using UnityEngine;

/// <summary>
/// Mold in oven.
/// </summary>
public class MoldInOven : Bowl
{
	public bool m_UseDefaultColor;
	
	public Color m_DefaultColor = Color.white;

	private float m_CurrentRatio = 0;

	public override void CopyContentFrom(Bowl fromBowl)
	{
		base.CopyContentFrom(fromBowl);
		
		(m_BowlContentController.CurrentBowlContent as ScalableMixtureInOven).CopyPowderVolumeToRisingVolume();
	}
	
	public virtual void UpdateRise(float ratio)
	{
		// Smaller or equal ratios are ignored; e.g. after 0.6, a call with 0.4 changes nothing.
		if(ratio > m_CurrentRatio)
		{
			(m_BowlContentController.CurrentBowlContent as ScalableMixtureInOven).UpdateRising(ratio);
			m_CurrentRatio = ratio;
		}
	}

	public virtual void SetColor(Color newColor, float changeTime)
	{
		(m_BowlContentController.CurrentBowlContent as ScalableMixtureInOven).SetColor(newColor, changeTime);
	}

	public virtual void ResetColor()
	{
		(m_BowlContentController.CurrentBowlContent as ScalableMixtureInOven).ResetColor();
	}

	public override void Reset()
	{
		base.Reset();
		
		m_CurrentRatio = 0;
		
		(m_BowlContentController.CurrentBowlContent as ScalableMixtureInOven).UpdateRising(0f);
	}

	public override Color GetAverageTint()
	{
		Color result = base.GetAverageTint();
		
		if (m_UseDefaultColor && FoodColoringIngredients.Count == 0)
		{
			result = m_DefaultColor;
		}
		
		return result;
	}
}
