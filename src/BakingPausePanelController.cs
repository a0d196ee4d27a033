using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps the pause panel of a recipe: created on first use under the RecipeManager, it loads the
/// panel prefab (Resources "Prefabs/GameScene/PausePanel") when first shown, and shows it only
/// while the current step's RecipeStep.ShowPausePanel() allows it; the step screens show and hide
/// it as steps open, and screens such as the appliance menu hide and show it again. Opening the
/// panel pauses the game (PausePanel); closing it resumes the game, and when its home button starts
/// the way out (the current view then quits the step), the panel is closed and the game resumed.
/// </summary>
public class BakingPausePanelController : Observer
{
    public const string PAUSE_PANEL_PREFAB_PATH = RecipeAssetsLoader.PREFAB_ROOT + "PausePanel";

    private static BakingPausePanelController m_Instance = null;

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    public static BakingPausePanelController Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject obj = new GameObject("BakingPausePanelController");
                m_Instance = obj.AddComponent<BakingPausePanelController>();
                m_Instance.transform.parent = RecipeManager.Instance.transform;
            }
            return m_Instance;
        }
    }

    protected PausePanel m_PausePanel = null;

    protected bool m_IsHidden = true;

    protected virtual void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
        }
    }

    protected override void OnDestroy()
    {
        UnloadPausePanel();
        if (m_Instance == this)
        {
            m_Instance = null;
        }
        base.OnDestroy();
    }

    public bool IsHidden()
    {
        return m_IsHidden;
    }

    /// <summary>
    /// Shows the panel, unless the current step does not allow it.
    /// </summary>
    public void Show()
    {
        if (!CurrentStepAllowsPausePanel())
        {
            return;
        }

        m_IsHidden = false;
        LoadPausePanel();
        if (m_PausePanel != null)
        {
            m_PausePanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the panel if it is open, then hides it.
    /// </summary>
    public void Hide()
    {
        m_IsHidden = true;
        if (m_PausePanel != null)
        {
            m_PausePanel.Close();
            m_PausePanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the panel at once, leaving the game unpaused.
    /// </summary>
    public void HideImmediately()
    {
        m_IsHidden = true;
        if (m_PausePanel != null)
        {
            m_PausePanel.gameObject.SetActive(false);
        }
        ResumeGame();
    }

    /// <summary>
    /// Destroys the panel; the next Show loads it again.
    /// </summary>
    public void UnloadPausePanel()
    {
        m_IsHidden = true;
        if (m_PausePanel != null)
        {
            m_PausePanel.UnregisterObserver(this);
            Object.Destroy(m_PausePanel.gameObject);
            m_PausePanel = null;
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (m_PausePanel != null && (object)subject == (object)m_PausePanel && args is PausePanel.ePanelEvent
            && (PausePanel.ePanelEvent)args == PausePanel.ePanelEvent.START_CLOSING)
        {
            m_PausePanel.Close();
            ResumeGame();
        }
        // The panel slid closed: the game goes on.
        else if (m_PausePanel != null && (object)subject == (object)m_PausePanel && args is SidePanel.eState
            && (SidePanel.eState)args == SidePanel.eState.CLOSED)
        {
            ResumeGame();
        }
    }

    protected void LoadPausePanel()
    {
        if (m_PausePanel != null)
        {
            return;
        }

        GameObject prefab = Resources.Load(PAUSE_PANEL_PREFAB_PATH) as GameObject;
        if (prefab == null)
        {
            Debug.LogWarning("BakingPausePanelController: no pause panel at Resources/" + PAUSE_PANEL_PREFAB_PATH);
            return;
        }

        GameObject panelObject = Object.Instantiate(prefab) as GameObject;
        panelObject.transform.parent = transform;
        m_PausePanel = panelObject.GetComponent<PausePanel>();
        if (m_PausePanel == null)
        {
            Debug.LogError("BakingPausePanelController: " + PAUSE_PANEL_PREFAB_PATH + " has no PausePanel.");
            Object.Destroy(panelObject);
            return;
        }
        m_PausePanel.RegisterObserver(this);
    }

    private static bool CurrentStepAllowsPausePanel()
    {
        RecipeStep step = RecipeManager.IsInstanceNull ? null : RecipeManager.Instance.GetCurrentRecipeStep();
        return step != null && step.ShowPausePanel();
    }

    private static void ResumeGame()
    {
        if (!PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused)
        {
            PauseManager.Instance.Resume();
        }
    }
}
