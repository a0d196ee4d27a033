/*
 * A glass bowl that fills a slush mixture and skips tint updates while SkipAverageTint is set. The
 * parameterless Fill adds m_FillingSpeed per second to a stored ratio while it is below 1; e.g. at
 * 0.1 that takes about 10 seconds of per-frame calls. UpdateState only shows the shadow.
 */
using UnityEngine;

public class SlushBowl : GlassBowl
{
	protected float m_Ratio;

	protected bool m_SkipAverageTint;

	protected float m_FillingSpeed = 0.1f;

	public bool SkipAverageTint
	{
		get
		{
			return m_SkipAverageTint;
		}

		set
		{
			m_SkipAverageTint = value;
		}
	}
	
	public override void UpdateAverageTint()
	{
		if (!m_SkipAverageTint)
		{
			base.UpdateAverageTint();
		}
	}

	public virtual void Fill ()
	{
		if (m_Ratio < 1)
		{
			m_Ratio += m_FillingSpeed * Time.deltaTime;
			(BowlContentController.CurrentBowlContent as SlushMixture).SetMixtureRatio(m_Ratio);
		}
	}
	
	public virtual void Fill (float ratio)
	{
		(BowlContentController.CurrentBowlContent as SlushMixture).SetMixtureRatio(ratio);
	}

	public virtual void SetColor (Color color)
	{
		(BowlContentController.CurrentBowlContent as SlushMixture).SetNextColor(color);
	}
	
	public override void UpdateState (int stateIndex)
	{
		if (m_Shadow != null)
		{
			m_Shadow.gameObject.SetActive(true);
		}
	}
}
