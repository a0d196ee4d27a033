/*
 * Slides a hint arrow from its parent's origin toward an end marker over the animation, hiding it
 * with the hint's items and showing it again with them.
 */
using UnityEngine;

public class LunchboxLineHintArrow : HintAnimation 
{
	private const float FADE_IN_TIME = 0.25f;

	public bool 		m_DiagonalLine = false;

	[SerializeField]
	protected Transform m_Arrow;

	[SerializeField]
	protected Transform m_ArrowTail;

	[SerializeField]
	protected Transform m_EndPosition;

	public bool m_HorizontalLine = true;
	
	protected override void HideItems()
	{
		base.HideItems();

		DeactivateHint();
	}

	protected override void ShowItems()
	{
		base.ShowItems();

		m_Arrow.gameObject.SetActive(true);
	}

	protected override void UpdateAnimation()
	{
		// t is the fraction of the animation elapsed.
		float t = m_AnimTimer / m_AnimationDuration;

		// Diagonal takes precedence over horizontal; otherwise the arrow moves on y only. E.g. at
		// t = 0.5 with the end at (200, 80), the horizontal case places the arrow at (100, 0, 0).
		if(m_DiagonalLine)
		m_Arrow.localPosition = new Vector3(m_EndPosition.localPosition.x * t, m_EndPosition.localPosition.y * t, 0f);
		else if(m_HorizontalLine)
		m_Arrow.localPosition = new Vector3(m_EndPosition.localPosition.x * t, 0f, 0f);
		else
		m_Arrow.localPosition = new Vector3(0f, m_EndPosition.localPosition.y * t, 0f);

		base.UpdateAnimation();
	}

	private void DeactivateHint()
	{
		m_Arrow.gameObject.SetActive(false);
	}
}
