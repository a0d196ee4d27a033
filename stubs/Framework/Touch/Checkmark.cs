// Stand-in for the studio framework's Checkmark: a check mark that shows for a while, fades out and then calls back.
using UnityEngine;

public class Checkmark : MonoBehaviour
{
    protected const float FADE_TIME = 1f;

    // Seconds the check mark stays fully shown before it fades.
    public float m_DisplayTime = 1f;

    public AudioClip m_CheckmarkSFX;

    public Renderer m_Sprite;

    protected float m_Timer;
    protected bool m_IsShowing;
    protected bool m_IsFading;
    protected OnCheckMarkDisappeared m_OnCheckMarkDisappeared;

    public void Show()
    {
        Show(null);
    }

    public virtual void Show(OnCheckMarkDisappeared onCheckMarkDisappeared)
    {
        m_OnCheckMarkDisappeared = onCheckMarkDisappeared;
        m_IsShowing = true;
        m_IsFading = false;
        m_Timer = m_DisplayTime;
        SetAlpha(1f);
        if (m_CheckmarkSFX != null)
        {
            AudioManager.Instance.PlaySFX(m_CheckmarkSFX);
        }
    }

    protected virtual void Update()
    {
        if (!m_IsShowing)
        {
            return;
        }
        m_Timer -= Time.deltaTime;
        if (!m_IsFading)
        {
            if (m_Timer <= 0f)
            {
                m_IsFading = true;
                m_Timer = FADE_TIME;
            }
            return;
        }
        SetAlpha(Mathf.Clamp01(m_Timer / FADE_TIME));
        if (m_Timer <= 0f)
        {
            m_IsShowing = false;
            m_IsFading = false;
            m_Timer = 0f;
            OnCheckMarkDisappeared callback = m_OnCheckMarkDisappeared;
            m_OnCheckMarkDisappeared = null;
            if (callback != null)
            {
                callback();
            }
        }
    }

    // Sets the alpha of every renderer under the check mark.
    public void SetAlpha(float alpha)
    {
        foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
        {
            Color color = childRenderer.material.color;
            color.a = alpha;
            childRenderer.material.color = color;
        }
    }
}
