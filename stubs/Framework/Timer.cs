// Stand-in for the studio framework's Timer: counts down the engine's Time.deltaTime in Update (called by its owner), firing m_OnUpdate each running frame and m_OnDone when the time is up.
using UnityEngine;

public class Timer
{
    public delegate void OnDone();
    public delegate void OnUpdate();

    public OnDone m_OnDone;
    public OnUpdate m_OnUpdate;

    private float m_StartTime;
    private float m_TimeLeft;
    private bool m_IsRunning;
    private bool m_IsDone;
    private bool m_IsHandlingPauseManager;

    public Timer() : this(0f)
    {
    }

    public Timer(float startTime)
    {
        m_StartTime = startTime;
        m_TimeLeft = startTime;
    }

    // The duration counted by the next Start or Restart.
    public float StartTime
    {
        get { return m_StartTime; }
        set { m_StartTime = value; }
    }

    public float TimeLeft
    {
        get { return m_TimeLeft; }
    }

    // The part of the duration elapsed, from 0 to 1.
    public float Ratio
    {
        get { return m_StartTime > 0f ? Mathf.Clamp01(1f - m_TimeLeft / m_StartTime) : 1f; }
    }

    public bool IsDone
    {
        get { return m_IsDone; }
    }

    // When set, the timer holds while PauseManager says the game is paused.
    public bool IsHandlingPauseManager
    {
        get { return m_IsHandlingPauseManager; }
        set { m_IsHandlingPauseManager = value; }
    }

    public void Start()
    {
        m_TimeLeft = m_StartTime;
        m_IsRunning = true;
        m_IsDone = false;
    }

    public void Start(float startTime)
    {
        m_StartTime = startTime;
        Start();
    }

    public void Restart()
    {
        Start();
    }

    // Stops counting and rewinds.
    public void Stop()
    {
        m_IsRunning = false;
        m_IsDone = false;
        m_TimeLeft = m_StartTime;
    }

    // Stops counting and keeps the time left.
    public void Pause()
    {
        m_IsRunning = false;
    }

    public void Update()
    {
        if (!m_IsRunning || (m_IsHandlingPauseManager && PauseManager.Instance.IsPaused))
        {
            return;
        }
        m_TimeLeft -= Time.deltaTime;
        if (m_TimeLeft <= 0f)
        {
            m_TimeLeft = 0f;
            m_IsRunning = false;
            m_IsDone = true;
        }
        if (m_OnUpdate != null)
        {
            m_OnUpdate();
        }
        if (m_IsDone && m_OnDone != null)
        {
            m_OnDone();
        }
    }
}
