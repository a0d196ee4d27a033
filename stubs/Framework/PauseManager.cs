// Stand-in for the studio framework's PauseManager: whether the game is paused.
public class PauseManager : ManagerSingleton<PauseManager>
{
    private bool m_IsPaused;

    public bool IsPaused
    {
        get { return m_IsPaused; }
    }

    public void Pause()
    {
        m_IsPaused = true;
    }

    public void Resume()
    {
        m_IsPaused = false;
    }
}
