/*
 * Drops egg contents toward the bowl bottom with an expo ease, stretching them first vertically
 * and then horizontally, and hands off to an optional EggSlideAnimation. SetTargetPosition and
 * SetDroppingTime seed the slide with a start point at the drop's x and the target's height. On
 * landing the slide is switched on, and when the add animation ends it receives the stretched
 * scale to shrink from. Without a slide, the sprites fade near the end of the drop instead.
 */
using UnityEngine;

public class EggAnimation : SpoonAnimation
{
	public EggSlideAnimation m_EggSlideAnimation;
	public Vector3 m_EggContentMaxScaling = Vector3.one;

	protected Vector3 m_InitialLocalScale;

	protected override void Start()
	{
		base.Start();
		// Captured once so each frame's stretch is measured from the rest scale rather than
		// compounding.
		m_InitialLocalScale = m_Asset.localScale;
	}

	protected override void SetTargetPosition()
	{
		base.SetTargetPosition();
		if(m_EggSlideAnimation != null)
		{
			m_EggSlideAnimation.SetTargetPosition(new Vector3(m_StartDropPosition.x, m_TargetPosition.y, m_TargetPosition.z), m_DropOffset);
		}
	}

	protected override void SetDroppingTime()
	{
		// Drop time is vertical distance over speed; e.g. start y 10, target y 2, offset 1 and
		// speed 3 give distance 7 and about 2.33 s.
		float distance = Mathf.Abs((m_TargetPosition.y + m_DropOffset) - m_StartDropPosition.y);
		m_DropTime = distance / m_DropSpeed;
		if(m_EggSlideAnimation != null)
		{
			m_EggSlideAnimation.SetSlidingTime(new Vector3(m_StartDropPosition.x, m_TargetPosition.y, m_TargetPosition.z));
		}
	}

	protected override void UpdateDrop()
	{
		m_CurrentTime += Time.deltaTime;
		float ratio = InterpolationAnimation.GetInterpolationRatio(0f, m_DropTime, m_CurrentTime, InterpolationAnimation.EaseInOutType.Expo);
		m_Asset.position = new Vector3(m_StartDropPosition.x, Mathf.Lerp(m_StartDropPosition.y, m_TargetPosition.y + m_DropOffset, ratio), m_Asset.position.z);

		// First half stretches y toward the max scale, second half stretches x while keeping the y
		// reached; e.g. ratio 0.25 puts y halfway and ratio 0.75 puts x halfway.
		if(ratio <= 0.5f)
		{
			float xyRatio = ratio / 0.5f;
			m_Asset.localScale = new Vector3(m_Asset.localScale.x, m_InitialLocalScale.y + (m_EggContentMaxScaling.y - m_InitialLocalScale.y) * xyRatio, m_InitialLocalScale.z);
		}
		else
		{
			float xyRatio = (ratio - 0.5f) / 0.5f;
			m_Asset.localScale = new Vector3(m_InitialLocalScale.x + (m_EggContentMaxScaling.x - m_InitialLocalScale.x) * xyRatio, m_Asset.localScale.y, m_InitialLocalScale.z);
		}

		if(m_EggSlideAnimation == null)
		{
			if(ratio >= m_FadeDropPourcentage)
			{
				// Alpha falls from 1 at the fade fraction to 0 at ratio 1 and is multiplied into
				// the current alpha each frame, so the fade compounds; e.g. fraction 0.8 and ratio
				// 0.9 give 0.5.
				float alphaRatio = Mathf.Clamp01(1 - (ratio - m_FadeDropPourcentage) / (1 - m_FadeDropPourcentage));
				if(m_Sprites != null)
				{
					foreach(BudgeSprite sprite in m_Sprites)
					{
						sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a * alphaRatio);
					}
				}
			}
		}
		if(m_CurrentTime >= m_DropTime)
		{
			OnTargetReached();
		}
	}

	protected override void OnTargetReached()
	{
		// Skips the base version: the drop stops, the slide starts and the add-started callback
		// fires here, on landing.
		m_IsDropping = false;
		if(m_EggSlideAnimation != null)
		{
			m_EggSlideAnimation.IsSliding = true;
		}
		if(m_OnAddAnimationStarted != null)
		{
			m_OnAddAnimationStarted();
		}
	}

	protected override void OnAddAnimationEnded()
	{
		base.OnAddAnimationEnded();
		// The max stretch becomes the slide's starting scale, so UpdateScaling shrinks from it to
		// m_TargetLocalScale.
		m_Asset.gameObject.SetActive(true);
		if(m_EggSlideAnimation != null)
		{
			m_EggSlideAnimation.SetInitialLocalScale(m_EggContentMaxScaling);
		}
	}
}
