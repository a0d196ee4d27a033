/*
 * Drives an oven's visuals and sounds through one bake and the cool-down that follows. Init starts
 * the timer visual and the sounds. UpdateRatio then sets the alpha of the ratio sprites and the
 * timer visual while the oven is not cooling. End stops the looping sounds, plays the done sound
 * and starts the cool-down, in which Update fades the sprites and finally notifies observers with
 * COOLDOWN_ENDED. The looping sounds are started, stopped and removed under the keys "TikTok" and
 * "Cooking", so these strings must match across Init, End and OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class OvenConventionnal : ApplianceTool
{
    public enum eOvenConventionnalEvent
    {
        COOLDOWN_ENDED
    }

    #region Members
    public AudioClip m_TikTokSFX = null;
    public AudioClip m_DoneSFX = null;
    public AudioClip m_CookingSFXLoop = null;
    public AudioClip m_CookingSFX = null;

    [SerializeField]
    protected BakingConventionnalTimerVisual m_BakingConventionnalTimerVisual;
    [SerializeField]
    protected Transform m_BakeDessertAnchor;

    /**
     * Cooling oven parameters
     */
    protected bool m_IsCoolingDown = false;
    /// <summary>
    /// Alpha used during the cool-down. End sets it to 1 and Update lowers it at m_CoolingSpeed
    /// units per second.
    /// </summary>
    protected float m_CurrentHeat = 0f;

    [SerializeField]
    protected List<BudgeSprite> m_SpriteAffectedByRatio = new List<BudgeSprite>();
    [SerializeField]
    protected float m_OvenBakeDurationFactor = 1f;
    /// <summary>
    /// Not serialized, so the value stays at 1 unless a subclass changes it. At 1 the fade from
    /// full heat takes about one second.
    /// </summary>
    protected float m_CoolingSpeed = 1f;

    public Transform BakeDessertAnchor
    {
        get { return m_BakeDessertAnchor; }
    }

    public float OvenBakeDurationFactor { get { return m_OvenBakeDurationFactor; } }
    #endregion
    #region Methods
    #region Events
    protected override void Start()
    {
        base.Start();
        // The sprites start fully transparent until UpdateRatio or End gives them alpha.
        foreach (BudgeSprite asset in m_SpriteAffectedByRatio)
        {
            SetAlphaColor(asset, 0f);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_BakeDessertAnchor = null;
        if (m_TikTokSFX != null)
        {
            AudioManager.Instance.RemoveLoopingSFX("TikTok");
        }
        if (m_CookingSFXLoop != null)
        {
            AudioManager.Instance.RemoveLoopingSFX("Cooking");
        }
    }

    protected virtual void Update()
    {
        if (m_IsCoolingDown)
        {
            if (m_CurrentHeat >= 0)
            {
                // One frame can push the heat just below 0. SetAlphaColor then clamps the alpha to
                // 0, and the next frame takes the else branch.
                m_CurrentHeat -= m_CoolingSpeed * Time.deltaTime;
                foreach (BudgeSprite asset in m_SpriteAffectedByRatio)
                {
                    SetAlphaColor(asset, m_CurrentHeat);
                }
            }
            else
            {
                // Cooling is cleared here, so COOLDOWN_ENDED is sent once after the heat drops
                // below 0.
                m_IsCoolingDown = false;
                NotifyObservers(eOvenConventionnalEvent.COOLDOWN_ENDED);
            }
        }
    }
    #endregion
    #region Functions
    virtual public void Init(float bakeDuration)
    {
        // The timer visual is set up before any sound starts.
        m_BakingConventionnalTimerVisual.Init(bakeDuration);
        if (m_TikTokSFX != null)
        {
            AudioManager.Instance.PlayLoopingSFX("TikTok", m_TikTokSFX, 1f, false);
        }
        if ( m_CookingSFX != null )
        {
            AudioManager.Instance.PlaySFX( m_CookingSFX );
        }
        if (m_CookingSFXLoop != null)
        {
            AudioManager.Instance.PlayLoopingSFX("Cooking", m_CookingSFXLoop, 1f, false);
        }
    }

    virtual public void End()
    {
        m_IsCoolingDown = true;
        // The fade always starts from full opacity, whatever ratio was last applied.
        m_CurrentHeat = 1f;
        if (m_TikTokSFX != null)
        {
            AudioManager.Instance.StopLoopingSFX("TikTok", false);
        }
        if (m_CookingSFXLoop != null)
        {
            AudioManager.Instance.StopLoopingSFX("Cooking", true);
        }
        if ( m_DoneSFX != null )
        {
            AudioManager.Instance.PlaySFX( m_DoneSFX );
        }
    }

    virtual public void UpdateRatio(float ratio)
    {
        // Ratio updates are ignored during the cool-down, so a late update cannot override the
        // fade.
        if (m_IsCoolingDown == false)
        {
            foreach (BudgeSprite asset in m_SpriteAffectedByRatio)
            {
                SetAlphaColor(asset, ratio);
            }
            m_BakingConventionnalTimerVisual.UpdateRatio(ratio);
        }
    }

    /// <summary>
    /// Null entries in the list are skipped. The alpha is clamped into 0 to 1, so 1.3 becomes 1 and
    /// -0.2 becomes 0.
    /// </summary>
    protected void SetAlphaColor(BudgeSprite asset, float alpha)
    {
        if (asset != null)
        {
            Color currentColor = asset.color;
            currentColor.a = Mathf.Clamp01(alpha);
            asset.color = currentColor;
        }
    }
    #endregion
    #endregion
}
