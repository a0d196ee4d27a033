/*
 * Starts the checkmark fully transparent, keeps its sprite from inheriting this object's x and y
 * scale, and fades it out over 0.6 seconds once Hide is called, with no disappear callback.
 */
using UnityEngine;

public class CheckmarkExtended : Checkmark
{
    // Ingredients fade to background when new ingredient is selected constant
    private float FADE_TIME_OVERRIDE = 0.6f;

    private Vector3 m_PreviousScale = Vector3.zero;

    public void Awake()
    {
        SetAlpha(0);
    }

    protected override void Update()
    {
        if (m_Sprite != null && m_PreviousScale != transform.localScale)
        {
            m_PreviousScale = transform.localScale;
            // Inverting the parent scale cancels it out: at scale 2 the sprite gets 0.5, so it
            // still shows at size 1.
            m_Sprite.transform.localScale = new Vector3(1.0f / m_PreviousScale.x, 1.0f / m_PreviousScale.y, 1.0f);
        }

        // The timer does not advance while the game is paused; with 0.3 s left, alpha is 0.3 / 0.6
        // = 0.5.
        if (m_IsShowing && m_IsFading && !PauseManager.Instance.IsPaused)
        {
            // Fading timestep.
            m_Timer -= Time.deltaTime;

            // Fading logic.
            SetAlpha(Mathf.Clamp01(m_Timer / FADE_TIME_OVERRIDE));

            // Check if the timer has finished.
            if (m_Timer <= 0)
            {
                m_IsShowing = false;
                m_IsFading = false;
                m_Timer = 0;
            }
        }
    }

    public override void Show(OnCheckMarkDisappeared onCheckMarkDisappeared)
    {
        base.Show(onCheckMarkDisappeared);
        // Clearing the callback right after base.Show means no disappear callback is kept.
        m_OnCheckMarkDisappeared = null;
    }

    public void Hide()
    {
        if (m_IsShowing && !m_IsFading)
        {
            m_IsFading = true;
            m_Timer = FADE_TIME_OVERRIDE;
        }
    }
}
