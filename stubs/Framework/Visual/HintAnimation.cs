// Stand-in for the studio framework's HintAnimation: a looping hint that shows its items and runs a timed animation between StartAnimation and StopAnimation.
using UnityEngine;

public class HintAnimation : MonoBehaviour
{
    /// <summary>Length of one pass of the hint, in seconds.</summary>
    public float m_AnimationDuration = 1f;

    /// <summary>Time into the current pass.</summary>
    protected float m_AnimTimer;

    private bool m_IsAnimating;

    protected virtual void Awake()
    {
        HideItems();
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void Update()
    {
        if (!m_IsAnimating)
        {
            return;
        }
        m_AnimTimer = Mathf.Min(m_AnimTimer + Time.deltaTime, m_AnimationDuration);
        UpdateAnimation();
    }

    public virtual void StartAnimation()
    {
        m_AnimTimer = 0f;
        m_IsAnimating = true;
        ShowItems();
        UpdateAnimation();
    }

    public virtual void StopAnimation()
    {
        m_IsAnimating = false;
        m_AnimTimer = 0f;
        HideItems();
    }

    /// <summary>Restarts the current pass from its beginning.</summary>
    public void Reset()
    {
        m_AnimTimer = 0f;
        if (m_IsAnimating)
        {
            UpdateAnimation();
        }
    }

    /// <summary>Hides the hint's renderers.</summary>
    protected virtual void HideItems()
    {
        SetRenderersEnabled(false);
    }

    /// <summary>Shows the hint's renderers.</summary>
    protected virtual void ShowItems()
    {
        SetRenderersEnabled(true);
    }

    /// <summary>Poses the hint for m_AnimTimer; at the end of a pass the next pass begins.</summary>
    protected virtual void UpdateAnimation()
    {
        if (m_AnimTimer >= m_AnimationDuration)
        {
            m_AnimTimer = 0f;
        }
    }

    /// <summary>Progress through the current pass, 0 to 1.</summary>
    private protected float Progress
    {
        get { return m_AnimationDuration > 0f ? Mathf.Clamp01(m_AnimTimer / m_AnimationDuration) : 1f; }
    }

    private void SetRenderersEnabled(bool enabled)
    {
        foreach (Renderer hintRenderer in GetComponentsInChildren<Renderer>(true))
        {
            hintRenderer.enabled = enabled;
        }
    }
}
