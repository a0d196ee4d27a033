// Stand-in for the studio framework's SparkleManager: a sparkle burst that plays for a while (draws nothing).
using UnityEngine;

public class SparkleManager : MonoBehaviour
{
    public float m_Duration = 1f;

    private float m_TimeLeft;

    public bool IsPlaying
    {
        get { return m_TimeLeft > 0f; }
    }

    public void Play()
    {
        m_TimeLeft = m_Duration;
    }

    private void Update()
    {
        if (m_TimeLeft > 0f)
        {
            m_TimeLeft -= Time.deltaTime;
        }
    }
}
