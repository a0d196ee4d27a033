// Stand-in for the studio framework's SmokeCreator: smoke that is on between Play and Stop (draws nothing).
using UnityEngine;

public class SmokeCreator : MonoBehaviour
{
    private bool m_IsPlaying;

    public bool IsPlaying
    {
        get { return m_IsPlaying; }
    }

    public void Play()
    {
        m_IsPlaying = true;
    }

    public void Stop()
    {
        m_IsPlaying = false;
    }
}
