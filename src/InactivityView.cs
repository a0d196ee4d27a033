/*
 * Runs one countdown per configured named timer while this view is the current, unpaused view, and
 * reacts when one expires. A timer's completion goes through its data entry, which notifies this
 * view as an observer; OnNotify then calls InactivityBehaviour, which by default restarts that
 * timer. Timers exist only from Start until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class InactivityView : View
{
	[System.Serializable]
	public class InactivityTimerData : BaseSubject
	{
		[TypeSafeEnumAttribute(typeof(InactivityTimerName))]
		public string 		m_Name;
		
		public float 		m_Time;
		
		public bool 		m_IsEnabled = true;
		
		public void OnTimerDone()
		{
			NotifyObservers(null);
		}
	}
	
	public InactivityTimerData[] 					m_InactivityTimerData;
	
	private Dictionary<string, Timer> 				m_InactivityTimers;
	
	protected override void Start()
	{
		base.Start();
		
		m_InactivityTimers = new Dictionary<string, Timer>();
		
		if (m_InactivityTimerData != null)
		{
			foreach (InactivityTimerData data in m_InactivityTimerData)
			{
				// A repeated name gets no second timer; only the first entry with that name is
				// wired up and observed.
				if (!m_InactivityTimers.ContainsKey(data.m_Name))
				{
					m_InactivityTimers.Add(data.m_Name, new Timer(data.m_Time));
					m_InactivityTimers[data.m_Name].m_OnDone += new Timer.OnDone(data.OnTimerDone);
					m_InactivityTimers[data.m_Name].Start();
					
					data.RegisterObserver(this);
				}
			}
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if (m_InactivityTimers != null && m_InactivityTimerData != null)
		{
			foreach (InactivityTimerData data in m_InactivityTimerData)
			{
				m_InactivityTimers[data.m_Name].m_OnDone -= new Timer.OnDone(data.OnTimerDone);
				m_InactivityTimers[data.m_Name].Stop();
				
				data.UnregisterObserver(this);
			}
		
			m_InactivityTimers = null;
		}
	}
	
	protected virtual void Update()
	{
		// Timers advance only when ticked here, so they freeze while paused or while another view
		// has focus.
		if (PauseManager.Instance.IsPaused || FlowManager.Instance.CurrentView != this)
		{
			return;
		}
		
		if (m_InactivityTimers != null && m_InactivityTimerData != null)
		{
			foreach (InactivityTimerData data in m_InactivityTimerData)
			{
				if (data.m_IsEnabled)
				{
					m_InactivityTimers[data.m_Name].Update();
				}
			}
		}
	}
	
	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		
		if (subject is InactivityTimerData)
		{
			InactivityBehaviour((subject as InactivityTimerData).m_Name);
		}
	}
	
	/// <summary>
	/// Sets every entry whose name matches; an unknown name changes nothing. A disabled timer keeps
	/// its progress but is no longer ticked.
	/// </summary>
	public void EnableInactivityTimer(string timerName, bool isEnabled = true)
	{
		foreach (InactivityTimerData data in m_InactivityTimerData)
		{
			if (data.m_Name.Equals(timerName))
			{
				data.m_IsEnabled = isEnabled;
			}
		}
	}
	
	public void ResetInactivityTimer(string timerName)
	{
		// An unknown name makes the dictionary indexer throw KeyNotFoundException; before Start
		// the dictionary is still null.
		m_InactivityTimers[timerName].Start();
	}
	
	public void SetNewTime(string timerName, float timerValue)
	{
		m_InactivityTimers[timerName].StartTime = timerValue;
	}
	
	public void ResetAllInactivityTimers()
	{
		if (m_InactivityTimers != null)
		{
			foreach (Timer timer in m_InactivityTimers.Values)
			{
				timer.Start();
			}
		}
	}
	
	protected virtual void InactivityBehaviour(string timerName)
	{
		ResetInactivityTimer(timerName);
	}
}
