/*
 * Plays a hint animation as soon as the object wakes. It hides the hint when the canvas reports a
 * touch beginning and shows it again 3 seconds after the touch ends, using a timer that only
 * advances while the game is not paused. When a notified CanvasEvaluation reports completion, the
 * timer callback is unsubscribed, the hint is hidden and the canvas's box collider is disabled.
 */
using UnityEngine;

public class EatingHint : Observer
{
	private const float DELAY = 3f;

	[SerializeField]
	private Animation m_Animation;

	[SerializeField]
	private string m_AnimationName;

	[SerializeField]
	private CanvasEvaluation m_CanvasEvaluation;

	[SerializeField]
	private TouchableCanvas m_Canvas;

	/// <summary>
	/// The timer calls StartHint through m_OnDone, which Awake subscribes. After StopAll removes
	/// that subscription, later timer completions no longer bring the hint back.
	/// </summary>
	private Timer m_DelayTimer = new Timer(DELAY);

	protected void Awake()
	{
		StartHint();
		m_DelayTimer.m_OnDone += StartHint;
	}

	protected void Update()
	{
		if(PauseManager.Instance.IsPaused)
			return;
			
		if(m_DelayTimer != null)
		{
			m_DelayTimer.Update();
		}

	}

	private void StartHint()
	{
		m_Animation.gameObject.SetActive(true);
		if (m_Animation != null)
		{
			m_Animation.Play(m_AnimationName);
		}
	}

	private void EndHint()
	{
		m_Animation.gameObject.SetActive(false);
		m_Animation.Stop(m_AnimationName);
	}

	private void StopAll()
	{
		m_DelayTimer.m_OnDone -= StartHint;
		EndHint();
		BoxCollider coll = m_Canvas.GetComponent<BoxCollider>();
		if(coll != null)
		{
			coll.enabled = false;
		}
	}

	public override void OnNotify (ISubject aSubject, object aArgs)
	{
		base.OnNotify (aSubject, aArgs);
		// The completion check runs before the touch handling, but both checks are made on every
		// notification.
		if(aSubject is CanvasEvaluation && (aSubject as CanvasEvaluation).IsCompleted)
		{
			StopAll();
		}
		if(aSubject is TouchableCanvas && aArgs is TouchableComponent.TouchableComponentState)
		{
			TouchableComponent.TouchableComponentState state = (TouchableComponent.TouchableComponentState) aArgs;

			switch(state)
			{
				case TouchableComponent.TouchableComponentState.TouchBegan:
					EndHint();
					break;
				case TouchableComponent.TouchableComponentState.TouchEnded:
					// Every touch end restarts the 3-second delay. The hint reappears when the
					// delay completes, unless StopAll has already run.
					m_DelayTimer.Start();
					break;
			}
		}
	}
}
