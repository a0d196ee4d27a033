/*
 * Fades in completion stars for accomplished requests once the popup panel is open, then triggers
 * SUCCESS or CLOSE on the flow manager. Update advances the two-second fade timer only while the
 * panel is opened. On the first opened frame with an order, Update refreshes request
 * accomplishment and starts the chain. Each finished fade advances m_Count, and NextFade then
 * moves on to the next star.
 */
using UnityEngine;

public class LunchboxSpecialOrdeScenePopup : SpecialOrderScenePopup
{
	private const float TIME_TO_FADE = 2f;
	private const string SUCCESS = "SUCCESS";
	private const string CLOSE = "CLOSE";
	private int m_Count;
	private BudgeSprite m_CurrentStar;
	private bool m_FadeStarted;
	private Timer m_FadeInTime = new Timer(TIME_TO_FADE);
	private int m_NumberOfRequest = 3;
	
	 private void Awake()
	{
		m_FadeInTime.m_OnUpdate += FadeIn;
		m_FadeInTime.m_OnDone += FadeDone;
		if (FlowManager.IsInstanceNull)
		{
			NextFade();
		}
	}
	
	protected override void Update()
	{
		base.Update();
		if (m_Panel.m_State == SidePanel.eState.OPENED)
		{
			if (m_FadeInTime != null)
			{
				m_FadeInTime.Update();
			}
			if (!m_FadeStarted && m_CurrentOrder != null)
			{
				m_FadeStarted = true;
				m_CurrentOrder.UpdateRequestAccomplishment();
				NextFade();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_FadeInTime.Stop();
		m_FadeInTime.m_OnUpdate -= FadeIn;
		m_FadeInTime.m_OnDone -= FadeDone;
	}

	public override void OnViewOpened()
	{
		base.OnViewOpened();
		m_CurrentOrder = RecipeManager.Instance.Recipe.CurrentSpecialOrder;
		// The order's request count sets the limit on how many stars NextFade may go through.
		m_NumberOfRequest = m_CurrentOrder.Requests.Count;
	}

	private void FadeIn()
	{
		Color color = m_CurrentStar.color;
		// Alpha follows the timer's Ratio while the fade runs.
		color.a = m_FadeInTime.Ratio;
		m_CurrentStar.color = color;
	}

	private void FadeDone()
	{
		m_Count++;
		NextFade();
	}

	private void NextFade()
	{
		int nextRequestIndex = m_Count + 1;
		if (nextRequestIndex < m_NumberOfRequest && nextRequestIndex < m_CurrentOrder.Requests.Count)
		{
			// Requests that are not accomplished advance m_Count and recurse without fading a
			// star.
			if(!m_CurrentOrder.Requests[nextRequestIndex].IsAccomplished)
			{
				nextRequestIndex++;
				m_Count++;
				NextFade();
			}
			else
			{
				m_CurrentStar = m_SpecialOrderItem.m_RequestContainers[m_Count].m_CompletionStar;
				Color color = m_CurrentStar.color;
				// The star starts fully transparent before it is shown, so the fade begins from
				// invisible.
				color.a = 0f;
				m_CurrentStar.color = color;
				m_CurrentStar.gameObject.SetActive(true);
				m_FadeInTime.Start();
			}
		}
		else if (m_CurrentOrder.IsAllRequestsAccomplished)
		{
			FlowManager.Instance.TriggerAction("SUCCESS");
		}
		else
		{
			FlowManager.Instance.TriggerAction("CLOSE");
		}
	}
}
