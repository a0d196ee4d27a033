using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A special ingredient drawn as a layer of sprites (a layer of a sandwich, of a cupcake, of a
/// blender). Its sprites stay hidden until the layer is dropped in its container; they then appear
/// one by one, m_TimeBetweenReveal seconds apart, after m_RevealStartDelay.
/// </summary>
public class IngredientLayer : SpecialIngredient
{
    protected const float DEFAULT_TIME_BETWEEN_REVEAL = 0.1f;

    [SerializeField]
    protected List<BudgeSprite> m_LayerSprites = new List<BudgeSprite>();
    [SerializeField]
    protected float m_TimeBetweenReveal = DEFAULT_TIME_BETWEEN_REVEAL;
    [SerializeField]
    protected float m_RevealStartDelay = 0f;

    protected float m_Timer = 0f;
    protected int m_LayerIndex = 0;
    protected bool m_IsRevealing = false;
    protected bool m_DelayComplete = false;

    public List<BudgeSprite> LayerSprites
    {
        get { return m_LayerSprites; }
    }

    /// <summary>
    /// Seconds between two sprites of the layer appearing.
    /// </summary>
    public float SpriteRevealInterval
    {
        get { return m_TimeBetweenReveal; }
    }

    public bool IsRevealing
    {
        get { return m_IsRevealing; }
    }

    protected override void Awake()
    {
        base.Awake();
        HideSprites();
    }

    protected virtual void Update()
    {
        if (PauseManager.Instance.IsPaused || !m_IsRevealing)
        {
            return;
        }

        m_Timer += Time.deltaTime;

        if (!m_DelayComplete)
        {
            if (m_Timer >= m_RevealStartDelay)
            {
                m_DelayComplete = true;
                m_Timer = 0f;
                // The first sprite shows as soon as the delay is over.
                RevealNext();
            }
        }
        else if (m_Timer >= m_TimeBetweenReveal)
        {
            m_Timer -= m_TimeBetweenReveal;
            RevealNext();
        }
    }

    /// <summary>
    /// The layer landed in its container: its sprites start appearing.
    /// </summary>
    public override void OnDropped()
    {
        base.OnDropped();

        HideSprites();
        m_Timer = 0f;
        m_LayerIndex = 0;
        m_DelayComplete = false;
        m_IsRevealing = m_LayerSprites.Count > 0;
    }

    /// <summary>
    /// Shows every sprite at once, fully opaque, and ends any reveal in progress.
    /// </summary>
    public virtual void Show()
    {
        m_IsRevealing = false;
        m_LayerIndex = m_LayerSprites.Count;

        for (int i = 0; i < m_LayerSprites.Count; i++)
        {
            RevealLayer(i);
            SetSpriteAlpha(m_LayerSprites[i], 1f);
        }
    }

    /// <summary>
    /// Fades the layer out: ratio 0 leaves it as it is, ratio 1 makes it invisible. A layer never
    /// comes back from a fade here; Show brings it back.
    /// </summary>
    public virtual void Hide(float ratio)
    {
        float alpha = 1f - Mathf.Clamp01(ratio);

        foreach (BudgeSprite sprite in m_LayerSprites)
        {
            if (sprite != null && sprite.color.a > alpha)
            {
                SetSpriteAlpha(sprite, alpha);
            }
        }
    }

    public override void Reset()
    {
        base.Reset();
        Show();
    }

    protected virtual void RevealLayer(int index)
    {
        if (index >= 0 && index < m_LayerSprites.Count && m_LayerSprites[index] != null)
        {
            m_LayerSprites[index].renderer.enabled = true;
        }
    }

    protected void RevealNext()
    {
        RevealLayer(m_LayerIndex);
        m_LayerIndex++;

        if (m_LayerIndex >= m_LayerSprites.Count)
        {
            m_IsRevealing = false;
        }
    }

    protected void HideSprites()
    {
        foreach (BudgeSprite sprite in m_LayerSprites)
        {
            if (sprite != null)
            {
                sprite.renderer.enabled = false;
            }
        }
    }

    protected static void SetSpriteAlpha(BudgeSprite sprite, float alpha)
    {
        if (sprite == null)
        {
            return;
        }

        Color color = sprite.color;
        color.a = alpha;
        sprite.color = color;
    }
}
