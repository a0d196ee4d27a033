/*
 * Holds the shared state that the cafeteria states read and write: the chosen recipe, the state it
 * came from, the zoom target and mode, and flags for how the screen was entered. Setting
 * SelectedFood also tells the thought bubble which food to show. The two music methods start and
 * later tear down one ambiance loop under a shared key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Context for the main screen.
/// </summary>
public class CafeteriaContext : Context
{
    public const string AMBIANCE_LOOPING_SFX_PATH = "Ambiance/SELNEREN_INTRO_SFX_CafAmbiance_LOOP";
    public const string AMBIANCE_LOOPING_SFX_KEY = "AMBIANCE_LOOPING_SFX";
    private string m_SelectedFood;
    public HKAnimator m_Animation = null;
    public Dictionary<string, object> m_Parameters = null;
    [TypeSafeEnum(typeof(eCafeteriaStateId))]
    private string m_FromStateId = null;
    [SerializeField] private SpecialOrderToughtBubble m_ToughtBubble = null;
	private RecipeCardButton m_ZoomInTarget = null;
    private string m_Zoom = null;
    private bool m_InGameHomeButton = false;
    private bool m_FullCycle = false;

    public HKAnimator NorleRiaAnimation { get { return m_Animation; } }
    public string SelectedFood
    {
        get
        {
            return m_SelectedFood;
        }
        set
        {
            // m_ToughtBubble must be assigned before the first set, because the setter calls it
            // with no null check.
            m_SelectedFood = value;
            m_ToughtBubble.LoadCorrectFood(m_SelectedFood);
        }
    }

    public SpecialOrderToughtBubble ToughtBubble { get { return m_ToughtBubble; } }
    public string FromStateId { get { return m_FromStateId; } set { m_FromStateId = value; } }
	public RecipeCardButton ZoomInTarget { get { return m_ZoomInTarget; } set { m_ZoomInTarget = value; } }
    public string Zoom { get { return m_Zoom; } set { m_Zoom = value; } }
    public bool InGameHomeButton { get { return m_InGameHomeButton; } set { m_InGameHomeButton = value; } }
    public bool FullCycle { get { return m_FullCycle; } set { m_FullCycle = value; } }

    #region Ambiance Music

    public void PlayMusic()
    {
        // Clears every looping effect first, so re-entering the screen does not stack a second
        // ambiance loop over one still running.
        AudioManager.Instance.StopAllLoopingSFX();

        AudioManager.Instance.SetMusicAsLooping(true);
        AudioManager.Instance.PlayMusic("Music_MM_Music");
        AudioManager.Instance.PlayLoopingSFX(AMBIANCE_LOOPING_SFX_KEY, AMBIANCE_LOOPING_SFX_PATH);
    }

    public void ViewClosed()
    {
        // Stops and removes the loop under the same key that PlayMusic registered it with.
        AudioManager.Instance.StopLoopingSFX(AMBIANCE_LOOPING_SFX_KEY, false);
        AudioManager.Instance.RemoveLoopingSFX(AMBIANCE_LOOPING_SFX_KEY);
    }

    #endregion
}
