/*
 * Plays a hint Animation in cycles, separated by a waiting Timer, alongside a type-safe enum of
 * inactivity timer names. Awake hides the hint's first child and, unless PlayOnStart is set, the
 * whole hint object. It also creates the timer and subscribes HintTimedOut to it, so each timeout
 * plays the animation again. Update drives the timer only while the game is not paused.
 * PlayAnimation stops the timer. ResetAnimation stops the animation and restarts the timer, so
 * playing and waiting take turns.
 */
using UnityEngine;

public class InactivityTimerName : TypeSafeEnum
{
    public static readonly InactivityTimerName PULSING_HINT1 = new InactivityTimerName();

    public static implicit operator InactivityTimerName(string value)
    {
        // The `as` cast yields null when the looked-up value is not an InactivityTimerName.
        return ImplicitOperator(value) as InactivityTimerName;
    }
}

public class CyclingAnimationHint : HintAnimation
{
    [SerializeField]
    private Animation m_Hint;

    [SerializeField]
    private int m_AnimationCycles = 1;

    [SerializeField]
    private float m_HintInterval;

    [SerializeField]
    private bool m_PlayOnStart;

    public bool PlayOnStart
    {
        get { return m_PlayOnStart; }
    }

    private Timer m_HintTimer = null;
    private int m_CurrentAnimationCycles = 0;

    protected override void Awake()
    {
        if (m_Hint.transform.childCount > 0)
        {
            m_Hint.transform.GetChild(0).gameObject.SetActive(false);
        }
        
        // The timer starts with zero. StartHint later sets its start time to m_HintInterval.
        m_HintTimer = new Timer(0);
        m_HintTimer.m_OnDone += HintTimedOut;


        if (!m_PlayOnStart)
        {
            m_Hint.transform.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        if (m_HintTimer != null)
        {
            // The handler is removed before stopping, so a stopped timer can no longer call back
            // into a destroyed object.
            m_HintTimer.m_OnDone -= HintTimedOut;
            m_HintTimer.Stop();
        }

        // Nulling the timer makes Update skip it from here on.
        m_HintTimer = null;
    }

    private void OnDisable()
    {
        ResetAnimation();
    }

    protected override void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_HintTimer != null)
        {
            m_HintTimer.Update();
        }
    }

    /// <summary>
    /// Starts/Restarts the timer.
    /// </summary>
    public void RestartHintTimer()
    {
        // Setting the count to the full cycle total means the next AnimationCycleComplete resets
        // at once. For example, with 2 cycles the count goes to 3, and 3 ≥ 2.
        m_CurrentAnimationCycles = m_AnimationCycles;
        m_HintTimer.Restart();
    }

    public override void StartAnimation()
    {
        StartHint();
    }

    public override void StopAnimation()
    {
        StopHint();
    }

    public void StartHint()
    {
        m_Hint.gameObject.SetActive(true);
        m_HintTimer.StartTime = m_HintInterval;

        PlayAnimation();
    }

    public void StopHint()
    {
        m_HintTimer.Stop();
        m_Hint.Stop();

        if (m_Hint.transform.childCount > 0)
        {
            m_Hint.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops the animation, starts/restarts the timer.
    /// </summary>
    private void ResetAnimation()
    {
        m_Hint.Stop();

        if (m_Hint.transform.childCount > 0)
        {
            m_Hint.transform.GetChild(0).gameObject.SetActive(false);
        }

        m_HintTimer.Restart();
        m_CurrentAnimationCycles = 0;
    }

    /// <summary>
    /// Stops the timer and starts the animation.
    /// </summary>
    private void PlayAnimation()
    {
        if (m_Hint.transform.childCount > 0)
        {
            m_Hint.transform.GetChild(0).gameObject.SetActive(true);
        }

        m_Hint.Play();

        // Stopping the timer means it can't fire again while the animation plays.
        m_HintTimer.Stop();
    }

    private void AnimationCycleComplete()
    {
        // After ResetAnimation the count starts at 0, so with m_AnimationCycles = 2 the second
        // completion resets.
        m_CurrentAnimationCycles++;

        // Finished with animation, stop it and start the timer.
        if (m_CurrentAnimationCycles >= m_AnimationCycles)
        {
            ResetAnimation();
        }
    }

    private void HintTimedOut()
    {
        PlayAnimation();
    }
}
