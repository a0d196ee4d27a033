/*
 * Drops an ingredient straight down onto the current bowl content with an expo ease and fades its
 * sprites near the end. StartAnimation moves the state machine to ADDING, and Update advances the
 * drop only in that state. OnAddAnimationStarted captures the start, target and duration and
 * collects the child sprites. Reaching the drop time moves to BACK_TO_IDLE; OnAddAnimationEnded
 * marks adding complete, fires the callback and goes to IDLE.
 */
using UnityEngine;

public class IngredientDropAnimation : IngredientAnimation
{
	public float m_DropSpeed;
	public float m_FadeDropPourcentage;
	public float m_DropOffset;

	protected float m_DropTime;
	protected float m_CurrentTime;
	protected BudgeSprite[] m_Sprites;
	protected Vector3 m_TargetPosition = Vector3.zero;
	protected Vector3 m_StartDropPosition = Vector3.zero;

	protected override void Update()
	{
		if (PauseManager.Instance.IsPaused) { return; }

		if(m_CurrentState == eAddIngredientState.ADDING)
		{
			UpdateDrop();
		}
	}

	public override void StartAnimation()
	{
		UpdateToNextState(eAddIngredientState.ADDING);
	}

	protected override void OnAddAnimationStarted()
	{
		m_TargetPosition = m_Bowl.BowlContentController.CurrentBowlContent.GetBottomPosition();
		// E.g. start y 8, target y 2, offset 0.5 and speed 5 give 5.5 / 5 = 1.1 s.
		m_DropTime = Mathf.Abs((m_TargetPosition.y + m_DropOffset) - transform.position.y) / m_DropSpeed;
		m_StartDropPosition = transform.position;

		m_Sprites = GetComponentsInChildren<BudgeSprite>();
		if(m_OnAddAnimationStarted != null)
		{
			m_OnAddAnimationStarted();
		}
	}

	protected override void OnAddAnimationEnded()
	{
		IsAddingCompleted = true;
		if(m_OnAddAnimationEnded != null)
		{
			m_OnAddAnimationEnded();
		}
		UpdateToNextState(eAddIngredientState.IDLE);
	}

	protected virtual void UpdateDrop()
	{
		m_CurrentTime += Time.deltaTime;
		float ratio = InterpolationAnimation.GetInterpolationRatio(0f, m_DropTime, m_CurrentTime, InterpolationAnimation.EaseInOutType.Expo);
		// Only y moves; x and z keep their current values.
		transform.position = new Vector3(transform.position.x, Mathf.Lerp(m_StartDropPosition.y, m_TargetPosition.y + m_DropOffset, ratio), transform.position.z);

		if(ratio >= m_FadeDropPourcentage)
		{
			// E.g. a fade fraction of 0.6 at ratio 0.8 gives 0.5, which is multiplied into the
			// current alpha each frame.
			float alphaRatio = Mathf.Clamp01(1 - (ratio - m_FadeDropPourcentage) / (1 - m_FadeDropPourcentage));
			if(m_Sprites != null)
			{
				foreach(BudgeSprite sprite in m_Sprites)
				{
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a * alphaRatio);
				}
			}
		}
		// The drop ends on elapsed time, not on the position reached.
		if(m_CurrentTime >= m_DropTime)
		{
			UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
		}
	}
}
