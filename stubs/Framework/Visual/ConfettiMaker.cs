// Stand-in for the studio framework's ConfettiMaker: a confetti burst that lasts a while, then tells its observers it is over (draws nothing).
using UnityEngine;

public class ConfettiMaker : Subject
{
    public float m_Duration = 4f;

    private float m_TimeLeft;
    private bool m_IsPlaying;

    public bool IsPlaying
    {
        get { return m_IsPlaying; }
    }

    public void Begin()
    {
        m_TimeLeft = m_Duration;
        m_IsPlaying = true;
    }

    private void Update()
    {
        if (!m_IsPlaying)
        {
            return;
        }
        m_TimeLeft -= Time.deltaTime;
        if (m_TimeLeft <= 0f)
        {
            m_IsPlaying = false;
            NotifyObservers(null);
        }
    }
}
