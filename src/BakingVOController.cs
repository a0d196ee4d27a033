/*
 * Plays voice-over clips through AudioManager, optionally in sync with a VOAnimation window loaded
 * from Resources. The lazily created singleton parents itself under RecipeManager. PlayVO either
 * plays a clip at once, clearing the queue, or appends it to a queue. PlayQueuedVO marks the
 * controller busy and, if the window is active, delays the audio until the window's transition
 * ends, through OnPlayVO. Each Update, once the previous clip's audio has finished and the window
 * isn't transiting, the next queued clip starts after m_Delay. When the queue drains, the one-shot
 * end callback fires. Per-path cooldowns in m_CurrentDoNotPlays block replays and count down every
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BakingVOController : MonoBehaviour
{
	public delegate void OnQueuedVOEnded();
	public OnQueuedVOEnded m_OnQueuedVOsEnded = null;
	
	public struct sVOInfo
	{
		public string m_VOPath;
		public string m_AnimationName;
		
		public bool m_IsQueued;
		public bool m_IsForced;
		public float m_DoNotPlayTime;
		
		public float m_PromptTime;
		public float m_FirstPromptTime;
		public int m_CurrentTimeIndex;
		public float m_DelayToNextVO;
		
		/// <summary>
		/// doNotPlayTime &gt; 0 blocks the same path from replaying for that many seconds after it
		/// starts. delayToNextVO becomes the controller's m_Delay when passed to PlayVO.
		/// </summary>
		public sVOInfo(string voPath, string animationName, bool isQueued, bool isForced, float doNotPlayTime = 0f, float delayToNextVO = DELAY_BETWEEN_VOS)
		{
			m_VOPath = voPath;
			m_AnimationName = animationName;
			
			m_IsQueued = isQueued;
			m_IsForced = isForced;
			
			m_DoNotPlayTime = doNotPlayTime;
			
			m_FirstPromptTime = -1f;
			m_PromptTime = 0f;
			m_CurrentTimeIndex = 0;
			
			this.m_DelayToNextVO = delayToNextVO;
		}
	}
	
	private static BakingVOController m_Instance = null;
	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}
	
	private static bool m_ForceVOPlayOnPause = false;
	public static bool ForceVOPlayOnPause
	{
		get { return m_ForceVOPlayOnPause; }
		set { m_ForceVOPlayOnPause = value; }
	}
	
	public static BakingVOController Instance 
	{
		get
		{
			// Created on first access, so RecipeManager.Instance must be available at that moment.
			if (m_Instance == null)
			{
				GameObject obj = new GameObject("BakingVOController");
				m_Instance = obj.AddComponent<BakingVOController>();
				
				m_Instance.transform.parent = RecipeManager.Instance.transform;
			}

			return m_Instance;
		}
	}
	
	const string WINDOW_ANIMATION_PREFAB_PATH = "Prefabs/VOController/VOAnimation";
	
	protected VOAnimation m_VOAnimation = null;
	public VOAnimation VOAnimation { get { return m_VOAnimation; } }
	
	/// <summary>
	/// Only PlayVO sets this, and Update decrements it while a queued clip waits. Once it reaches
	/// zero, later queued clips start with no further gap.
	/// </summary>
	protected float m_Delay = DELAY_BETWEEN_VOS;
	protected const float DELAY_BETWEEN_VOS = 0.1f;
	
	bool m_IsActive = false;
	
	protected System.Collections.Generic.Dictionary<string,float> m_CurrentDoNotPlays = new System.Collections.Generic.Dictionary<string,float>();
	
	List<sVOInfo> m_QueuedVOs = new List<sVOInfo>();
	
	/// <summary>
	/// Goes false in PlayQueuedVO, and true again only when the queue drains in Update or StopVO
	/// runs.
	/// </summary>
	bool m_CanPlayVO = true;
	public bool CanPlayVO { get { return m_CanPlayVO; } }
	
	private bool m_IsVOPlaying = false;
	public bool IsVOPlaying { get { return m_IsVOPlaying; } }
	
	private bool m_StayHidden = false;
	private sVOInfo m_VOInfoToPlay;
	
	protected void OnApplicationPause( bool paused )
	{
		m_GameIsInBackground = paused;
	}
	
	bool m_GameIsInBackground = false;
	
	protected virtual void Update()
	{		
		if(m_GameIsInBackground) return;
		// The queue only advances while the controller is busy and a clip is playing or queued.
		if(!m_CanPlayVO && (m_IsVOPlaying || m_QueuedVOs.Count > 0))
		{
			if(!AudioManager.Instance.IsVOSFXPlaying())
			{
				if(!AudioManager.Instance.IsVOSFXPaused || m_ForceVOPlayOnPause)
				{
					if(m_VOAnimation == null || !m_VOAnimation.IsTransiting)
					{
						
						m_IsVOPlaying = false;
						if(m_QueuedVOs.Count > 0)
						{
							if(m_Delay <= 0)
							{
								// The clip is played from the passed copy before it is removed
								// from the head of the queue.
								PlayQueuedVO( m_QueuedVOs[0] );
								m_QueuedVOs.RemoveAt(0);
							}
							else
							{
								m_Delay -= Time.deltaTime;
							}
						}
						else
						{
							if(m_IsActive && m_VOAnimation != null)
							{
								m_VOAnimation.StopAnimation();
							}
							
							// Back to idle. The callback is invoked and then nulled, so it fires
							// once per drain.
							m_CanPlayVO = true;
							
							if(m_OnQueuedVOsEnded != null)
							{
								m_OnQueuedVOsEnded();
							
								m_OnQueuedVOsEnded = null;
							}
						}
					}
				}
			}
		}
		
		// Keys are copied first because removing entries while enumerating the dictionary's Keys
		// would throw.
		string[] keys = new string[m_CurrentDoNotPlays.Keys.Count];
		m_CurrentDoNotPlays.Keys.CopyTo(keys, 0);
		
		foreach(string key in keys)
		{
			if(!string.IsNullOrEmpty(key) && m_CurrentDoNotPlays.ContainsKey(key))
			{
				m_CurrentDoNotPlays[key] -= Time.deltaTime;
				
				if(m_CurrentDoNotPlays[key] <= 0f)
				{
					m_CurrentDoNotPlays.Remove(key);
				}
			}
		}
	}

	public void CreateWindow(bool forceOpen = false)
	{
		// forceOpen overrides the stay-hidden flag set by RemoveWindow.
		if(forceOpen) m_StayHidden = false;
		
		// Does nothing when the window is kept hidden, is already shown, or VO sound is switched
		// off.
		if(m_StayHidden || m_IsActive || !SaveManager.Instance.IsVOSFXOn) return;
		
		if(m_VOAnimation == null)
		{
			GameObject voAnimationObj = Resources.Load(WINDOW_ANIMATION_PREFAB_PATH) as GameObject;
			
			if(voAnimationObj != null)
			{
				GameObject obj = Instantiate(voAnimationObj) as GameObject;
			
				obj.transform.parent = transform;
			
				m_VOAnimation = obj.GetComponent<VOAnimation>();
			}
		}
		else
		{
			// When an existing window is reused, any hide handler still pending from RemoveWindow
			// is detached.
			m_VOAnimation.m_OnHidingEnded -= OnHidingEnded;
		}

		if(m_VOAnimation != null)
		{
			m_IsActive = true;
			
			// When display ends, OnDisplayingEnded starts the first queued clip.
			m_VOAnimation.m_OnDisplayingEnded += OnDisplayingEnded;
			m_VOAnimation.Display();
		}
	}
	
	public void RemoveWindow(bool useHideTransition, bool stayHidden = false)
	{
		// With stayHidden, later CreateWindow calls are ignored until one passes forceOpen.
		m_StayHidden = stayHidden;
		
		StopVO();
	
		if(m_IsActive && m_VOAnimation != null)
		{
			m_VOAnimation.m_OnDisplayingEnded -= OnDisplayingEnded;
			m_IsActive = false;
		
			m_VOAnimation.m_OnHidingEnded += OnHidingEnded;
			m_VOAnimation.Hide(useHideTransition);
		}
	}
	
	public void UnloadVOWindow()
	{
		StopVO();
	
		if(m_VOAnimation != null)
		{
			m_VOAnimation.m_OnDisplayingEnded -= OnDisplayingEnded;
			m_IsActive = false;
		
			// The next CreateWindow loads and instantiates the prefab again.
			Destroy( m_VOAnimation.gameObject );
			m_VOAnimation = null;
		}
	}

	public void PlayVO(sVOInfo vo, OnQueuedVOEnded onQueuedVOsEndedCallback = null, bool overrideForce = false, bool overrideQueued = false)
	{		
		// Any callback from an earlier PlayVO is dropped without being called, even if its clips
		// are still queued.
		ClearCallbacks();
		
		// A path still on cooldown is skipped entirely, and its callback is not registered.
		if(vo.m_DoNotPlayTime > 0 && m_CurrentDoNotPlays.ContainsKey(vo.m_VOPath))
		{
			return;
		}
		
		// Forced, idle or overridden clips replace the whole queue and start now. Otherwise a
		// queueable clip waits, and any other clip is dropped while its callback and delay still
		// apply.
		if(vo.m_IsForced || m_CanPlayVO || overrideForce)
		{
			m_QueuedVOs.Clear();
			PlayQueuedVO( vo );
		}
		else if(vo.m_IsQueued || overrideQueued)
		{
			m_QueuedVOs.Add(vo);
		}
		
		if(onQueuedVOsEndedCallback != null) m_OnQueuedVOsEnded += onQueuedVOsEndedCallback;
		
		// m_Delay is overwritten even when the clip was queued or dropped.
		m_Delay = vo.m_DelayToNextVO;
	}
	
	public void ClearCallbacks()
	{
		m_OnQueuedVOsEnded = null;
	}
	
	public void StopVO()
	{
		m_QueuedVOs.Clear();
		m_CanPlayVO = true;
		m_IsVOPlaying = false;
		// An empty path makes a pending OnPlayVO skip the audio.
		m_VOInfoToPlay.m_VOPath = string.Empty;
		
		if(!AudioManager.IsInstanceNull)
		{
			AudioManager.Instance.StopVOSFX();
		}
		
		if(m_IsActive && m_VOAnimation != null)
		{
			m_VOAnimation.StopAnimation();
		}
		
		// Unlike ClearCallbacks, stopping invokes the pending end callback before clearing it.
		if(m_OnQueuedVOsEnded != null)
		{
			m_OnQueuedVOsEnded();
			
			m_OnQueuedVOsEnded = null;
		}
	}
	
	public void PlayRandomVO( params sVOInfo[] voList )
	{
		// The integer Range excludes its maximum, giving an index from 0 to Length-1; at least one
		// entry is required.
		PlayVO( voList[UnityEngine.Random.Range(0, voList.Length)] );
	}
	
	private void OnDisplayingEnded()
	{
		m_VOAnimation.m_OnDisplayingEnded -= OnDisplayingEnded;
		
		// Clips that arrived while the window was opening start once it is fully displayed.
		if(m_QueuedVOs.Count > 0)
		{
			PlayQueuedVO( m_QueuedVOs[0] );
			m_QueuedVOs.RemoveAt(0);
		}
	}
	
	private void OnHidingEnded()
	{
		m_VOAnimation.m_OnHidingEnded -= OnHidingEnded;
	}
	
	private void OnPlayVO()
	{
		if(m_VOAnimation != null)
		{
			m_VOAnimation.m_OnTransitionEnded -= OnPlayVO;
		}
		
		// Skipped when StopVO has cleared the path since the transition began.
		if(!AudioManager.IsInstanceNull && !string.IsNullOrEmpty(m_VOInfoToPlay.m_VOPath))
		{
			// Set even when the audio is suppressed below, so Update sees no VO sound and moves on
			// at once.
			m_IsVOPlaying = true;
			
			// The cooldown is checked again because a clip may have been queued before the same
			// path started playing.
			if(!SaveManager.IsInstanceNull && SaveManager.Instance.IsVOSFXOn
				&& !(m_VOInfoToPlay.m_DoNotPlayTime > 0 && m_CurrentDoNotPlays.ContainsKey(m_VOInfoToPlay.m_VOPath)))
			{
				AudioManager.Instance.PlayVOSFX(m_VOInfoToPlay.m_VOPath);
				
				if(m_VOInfoToPlay.m_DoNotPlayTime > 0)
				{
					// Dictionary.Add throws if the path is already blocked; the check above
					// prevents that.
					m_CurrentDoNotPlays.Add(m_VOInfoToPlay.m_VOPath, m_VOInfoToPlay.m_DoNotPlayTime);
				}
			}
		}
	}
	
	private void PlayQueuedVO( sVOInfo queuedVO )
	{
		m_CanPlayVO = false;
		
		m_VOInfoToPlay = queuedVO;
		
		if(m_IsActive && m_VOAnimation != null)
		{
			// Removing before adding keeps at most one subscription.
			m_VOAnimation.m_OnTransitionEnded -= OnPlayVO;
			m_VOAnimation.m_OnTransitionEnded += OnPlayVO;
			m_VOAnimation.PlayAnimation( queuedVO.m_AnimationName );
		}
		else
		{
			// Without an active window, the audio starts immediately.
			OnPlayVO();
		}
	}
}
