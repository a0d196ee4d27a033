/*
 * Drives a side panel that shows the current recipe's special order and reports each stage to
 * observers as Opening, Opened, Closing and Closed. OnViewOpened loads the order and opens the
 * panel, and the panel's OPENED and CLOSED notices come back through OnNotify. Either the OK
 * button or an auto-close timer ticked in Update starts the close. The timer is built on every
 * open but started only when m_AutoClose is set.
 */
using UnityEngine;


public class SpecialOrderScenePopup : ViewComponent
{
	public enum ePanelAction
	{
		Opening,
		Opened,
		Closing,
		Closed
	}
	
	protected const float AUTO_CLOSE_TIME = 3.0f;

	[SerializeField] protected SidePanel m_Panel = null;
	[SerializeField] protected UIButton m_OKButton = null;
	[SerializeField] protected SpecialOrderItemPause m_SpecialOrderItem = null;
	[SerializeField] protected bool m_AutoClose = false;
	[SerializeField] protected float m_AutoCloseTime = AUTO_CLOSE_TIME;
	
	protected Timer m_AutoCloseTimer = null;
	protected SpecialOrder m_CurrentOrder;
	
	public SpecialOrderScenePopup() 
	{
	}
    public override void OnViewOpened()
	{
		base.OnViewOpened();
		
		m_CurrentOrder = RecipeManager.Instance.Recipe.CurrentSpecialOrder;

		if (m_CurrentOrder != null)
		{
			// Accomplishment is refreshed before the item is drawn so its checkmarks match the
			// order.
			m_CurrentOrder.UpdateRequestAccomplishment();
			m_SpecialOrderItem.UpdateItem(m_CurrentOrder, false);
		}
		else
		{
			// With no current order observers hear Closed and the panel stays shut.
			NotifyObservers(ePanelAction.Closed);
			return;
		}

		ShowOrderPanel();
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		
		if( subject is UIButton && m_OKButton.IsFired( subject, args ) )
		{
			OnButtonPressed();
		}
		else if (subject is SidePanel && args is SidePanel.eState)
		{
			switch ((SidePanel.eState)args)
			{
			case SidePanel.eState.CLOSED:        
				OnPanelClosed();
				break;
			case SidePanel.eState.OPENED:
				OnPanelOpened();
				break;
			}
		}
	}

	protected virtual void Update()
	{
		if (m_AutoCloseTimer != null)
		{
			m_AutoCloseTimer.Update();
		}
	}
	
	protected virtual void ShowOrderPanel()
	{
		NotifyObservers( ePanelAction.Opening );
		m_Panel.Open();
	}
	
	protected virtual void OnPanelOpened()
	{
		NotifyObservers( ePanelAction.Opened );
		
		// A new Timer replaces the old one on each open, so OnTimerDone is attached once per
		// timer; it also exists with auto-close off, so CloseOrderPanel has one to stop.
		m_AutoCloseTimer = new Timer(m_AutoCloseTime);
		m_AutoCloseTimer.m_OnDone += OnTimerDone;
		if (m_AutoClose)
		{
			m_AutoCloseTimer.Start();
		}
	}
   
	protected virtual void OnPanelClosed()
	{
		NotifyObservers( ePanelAction.Closed );
	}
	
	protected virtual void CloseOrderPanel()
	{
		NotifyObservers( ePanelAction.Closing );

		if (m_AutoCloseTimer != null)
		{
			m_AutoCloseTimer.Stop();
		}
		// Disabling the OK collider keeps a second press from starting another close while the
		// panel closes.
		m_OKButton.collider.enabled = false;
		m_Panel.Close();
	}
	
	protected virtual void OnButtonPressed()
	{
		CloseOrderPanel();
	}
	
	protected virtual void OnTimerDone()
	{
		CloseOrderPanel();
	}
}
