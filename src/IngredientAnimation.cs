/*
 * Base state machine for an ingredient tool's Unity Animation clips, cycling from IDLE through
 * PREPARE_ADDING, ADDING and BACK_TO_IDLE back to IDLE. Entering a state plays its clip through
 * PlayAnimationClip. Update polls the current non-looping clip, and when that clip stops or is
 * missing, OnAnimationClipEnd advances to the next state. The start of adding, the end of adding
 * and the end of the sequence are reported through the three delegate fields; the last fires only
 * when IsAddingCompleted is set. Subclasses decide how the cycle begins and ends by overriding
 * StartAnimation, StopAnimation and the add hooks.
 */
using UnityEngine;

public abstract class IngredientAnimation : SubjectObserver
{
    public enum eAddIngredientState
	{
		NONE,
		
		IDLE,
		PREPARE_ADDING,
		ADDING,
		BACK_TO_IDLE,
	}

    public delegate void OnAnimationDelegate();
	/// <summary>
	/// Optional callbacks; each is checked for null before it is invoked, and all are cleared in
	/// OnDestroy.
	/// </summary>
	public OnAnimationDelegate m_OnAnimationSequenceEnded;
	public OnAnimationDelegate m_OnAddAnimationStarted;
	public OnAnimationDelegate m_OnAddAnimationEnded;

	/// <summary>
	/// When true, returning to IDLE also raises m_OnAnimationSequenceEnded.
	/// </summary>
	public bool IsAddingCompleted {get; set;}

    public string m_IdleAnimationName      = "Idle";
    public string m_PrepareAnimationName   = "IngredientTool_IntoRotate";
    public string m_InAnimationName        = "IngredientTool_Rotate";
    public string m_BackToIdleAnimationName = "IngredientTool_RotateBack";
    public string m_AddAnimationName       = "IngredientTool_Shake";
	
    /// <summary>
    /// Starts as IDLE, so the base StartAnimation, which requests IDLE, changes nothing until the
    /// state has moved.
    /// </summary>
    protected eAddIngredientState m_CurrentState = eAddIngredientState.IDLE;
    public eAddIngredientState AddIngredientState { get { return m_CurrentState; } }
    protected string              m_CurrentAnimationName = string.Empty;
    
    protected Animation           m_IngredientAnimator;
    
    /// <summary>
    /// True only while the current clip's wrap mode is not Loop, so a looping clip is never treated
    /// as finished.
    /// </summary>
    protected bool                m_CheckForAnimationClipEnd = false;
    protected Bowl                m_Bowl;

	#region Unity Methods
	protected override void Start()
    {
    	base.Start();
		// Looked up in Start, so clips cannot be played before Start has run; PlayAnimationClip
		// only logs an error in that case.
		m_IngredientAnimator = GetComponentInChildren<Animation>();
    }
    
    protected override void OnDestroy()
    {
		base.OnDestroy();
    	m_Bowl = null;
		m_OnAnimationSequenceEnded = null;
		m_OnAddAnimationStarted = null;
		m_OnAddAnimationEnded = null;
    	m_IngredientAnimator = null;
    }

    protected virtual void Update()
    {
		// While the game is paused, clip ends are not detected, so state changes wait until the
		// pause ends.
		if (PauseManager.Instance.IsPaused) {
			return;
		}
		
        if (m_CheckForAnimationClipEnd &&
            !string.IsNullOrEmpty(m_CurrentAnimationName) &&
            null != m_IngredientAnimator) {
            // A clip counts as ended when it is gone from the Animation or is no longer playing.
            if (null == m_IngredientAnimator.GetClip(m_CurrentAnimationName) ||
                !m_IngredientAnimator.IsPlaying(m_CurrentAnimationName)) {
                OnAnimationClipEnd(m_CurrentAnimationName);
            }
        }
    }
    #endregion

    #region IngredientAnimation Methods
    public virtual void InitAnimatedIngredient(Bowl bowl)
    {
        m_Bowl = bowl;
    }
    
    public virtual void StartAnimation()
    {
        UpdateToNextState(eAddIngredientState.IDLE);
    }
    
    public virtual void StopAnimation()
    {
    }
    
    public virtual void StartNextAnimation()
    {
    }

	/// <summary>
	/// Plays the prepare clip directly without touching the state or m_CurrentAnimationName, so its
	/// end is not polled.
	/// </summary>
	public virtual void StartPreparePourAnimation()
	{
		if (!string.IsNullOrEmpty(m_PrepareAnimationName) &&
            null != m_IngredientAnimator &&
            null != m_IngredientAnimator.GetClip(m_PrepareAnimationName)) {
            m_IngredientAnimator.Play(m_PrepareAnimationName);
        }
	}
	
    /// <summary>
    /// Requesting the current state again does nothing; only a real change runs OnStateChanged,
    /// which receives the old state.
    /// </summary>
    protected virtual void UpdateToNextState(eAddIngredientState nextState)
    {
        eAddIngredientState oldState = m_CurrentState;
        m_CurrentState = nextState;
        
        if (oldState != nextState) {
            OnStateChanged(oldState);
        }
    }
    
    protected virtual void OnStateChanged(eAddIngredientState previousState)
    {
        // Each state plays its own clip: the In clip for PREPARE_ADDING, the add clip for ADDING,
        // the back clip for BACK_TO_IDLE and the idle clip for IDLE. When the first three clips
        // end, OnAnimationClipEnd moves to the next state; NONE has no case.
        switch(m_CurrentState)
        {
            case eAddIngredientState.PREPARE_ADDING:
                PlayAnimationClip(m_InAnimationName);
                break;

            case eAddIngredientState.ADDING:
                OnAddAnimationStarted();
                break;
                
            case eAddIngredientState.BACK_TO_IDLE:
                OnAddAnimationEnded();
                break;

           	case eAddIngredientState.IDLE:
				if (!string.IsNullOrEmpty(m_IdleAnimationName)) {
					PlayAnimationClip(m_IdleAnimationName);
				}
				if (IsAddingCompleted) {
					OnAnimationSequenceEnded();
				}
                break;
        }
    }

	protected virtual void OnAddAnimationStarted()
	{
		if (!string.IsNullOrEmpty(m_AddAnimationName)) {
			PlayAnimationClip(m_AddAnimationName);
		}
		
		if (m_OnAddAnimationStarted != null) {
			m_OnAddAnimationStarted();
		}
	}

	protected virtual void OnAddAnimationEnded()
	{
		// An empty back clip name only logs an error, and the state then stays BACK_TO_IDLE.
		PlayAnimationClip(m_BackToIdleAnimationName);

		if (m_OnAddAnimationEnded != null) {
			m_OnAddAnimationEnded();
		}
	}
	
	protected virtual void OnAnimationSequenceEnded()
	{
		if (m_OnAnimationSequenceEnded != null) {
			m_OnAnimationSequenceEnded();
		}
	}
	
    protected virtual void PlayAnimationClip(string animationName)
    {
        if (!string.IsNullOrEmpty(animationName) && null != m_IngredientAnimator)
        {
            if (null != m_IngredientAnimator.GetClip(animationName))
            {
                // Set before playing so that Update knows whether to poll this clip for its end.
                m_CheckForAnimationClipEnd = (m_IngredientAnimator[animationName].wrapMode != WrapMode.Loop);

                if (m_IngredientAnimator.isPlaying) {
                    // When reversing between the In and back clips (or leaving the prepare clip)
                    // mid-play, the new clip starts at its length minus the old clip's time; e.g.
                    // an In clip at 0.3 s makes a 1 s back clip start at 0.7 s.
                    if ((animationName.Equals(m_InAnimationName) || animationName.Equals(m_BackToIdleAnimationName)) &&
                        (m_CurrentAnimationName.Equals(m_InAnimationName) || m_CurrentAnimationName.Equals(m_BackToIdleAnimationName) || m_CurrentAnimationName.Equals(m_PrepareAnimationName))) {
                        m_IngredientAnimator[animationName].time = m_IngredientAnimator[animationName].length - m_IngredientAnimator[m_CurrentAnimationName].time;
                    }
                }

                m_CurrentAnimationName = animationName;
                m_IngredientAnimator.Play(animationName);
            }
            else
            {
                // A missing clip is treated as already ended, so the state machine moves on at
                // once.
                OnAnimationClipEnd(animationName);
            }
        }
        else
        {
            // An empty name or a missing Animation only logs an error; no transition happens.
            Debug.LogError("could not play animation named " + animationName + " on object named " + gameObject.name + " of type " + this.GetType().Name);
        }
    }
    
    protected virtual void OnAnimationClipEnd(string animationClipName)
    {
        // Cleared first so that Update stops polling the finished clip; the idle and prepare clip
        // names match no branch and leave the state unchanged.
        m_CurrentAnimationName = string.Empty;

        if (animationClipName.Equals(m_InAnimationName))
        {
            UpdateToNextState(eAddIngredientState.ADDING);
        }
        else if (animationClipName.Equals(m_AddAnimationName))
        {
            UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
        }
        else if (animationClipName.Equals(m_BackToIdleAnimationName))
        {
            UpdateToNextState(eAddIngredientState.IDLE);
        }
    }
    #endregion
}
