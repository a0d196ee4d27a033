// Stand-in for the studio framework's MoreAppsManager (cross-promotion button): only remembers whether the button would show.
public class MoreAppsManager : ManagerSingleton<MoreAppsManager>
{
    private bool m_IsButtonShown;

    public bool IsButtonShown
    {
        get { return m_IsButtonShown; }
    }

    public void ShowMoreAppsButton(string location, string buttonPrefabPath)
    {
        m_IsButtonShown = true;
    }

    public void HideMoreAppsButton()
    {
        m_IsButtonShown = false;
    }

    public void HideMoreAppsButtonImmediately()
    {
        m_IsButtonShown = false;
    }
}
