/*
 * Reports recipe taps to telemetry. It observes the sibling RecipeCardButton only while enabled
 * and records the button's recipe name on each touch-up event.
 */
using UnityEngine;

public class RecipeCardButtonTelemetry : SubjectObserver
{
	private RecipeCardButton m_Button;

	private void Awake()
	{
		m_Button = GetComponent<RecipeCardButton>();
		if (m_Button == null)
		{
			Debug.LogWarning("No RecipeCardButton found.");
			base.enabled = false;
		}
	}

	private void OnEnable()
	{
		if (m_Button != null)
		{
			m_Button.RegisterObserver(this);
		}
	}

	private void OnDisable()
	{
		if (m_Button != null)
		{
			m_Button.UnregisterObserver(this);
		}
	}

	public override void OnNotify(ISubject subject, object args)
	{
		// The cast expects args to be an eButtonEvent whenever the subject is a button.
		if (subject is UIButton && (UIButton.eButtonEvent)args == UIButton.eButtonEvent.ON_TOUCH_UP)
		{
			Telemetry.RecipeTapped(m_Button.m_RecipeName);
		}
	}
}
