/*
 * Adds visual feedback to a push-button appliance. A filter and smoke have alphas that follow the
 * completion ratio, a particle burst is triggered by animation events until the state reaches
 * SUCCESS, and a mold rises with the time spent in the OK state. Reset and Init both refresh the
 * visuals from the current ratio, and InitializeApplianceParameters supplies tap steps when none
 * are set.
 */
using UnityEngine;

/// <summary>
/// Defines the behaviour when pushing buttons
/// </summary>
public class Oven : PushButtonApplianceTool
{    
    [SerializeField]
    private ParticleSystem              m_BurstParticleSystem           = null;
    [SerializeField]
    private BudgeSprite                 m_Filter                        = null;
    [SerializeField]
    private OvenSmoke                   m_OvenSmoke                     = null;
    [Range(0.0f, 1.0f), SerializeField]
    private float                       m_MinFilterAlpha                = 0.3f; // Transparency level when not baked yet.
    [Range(0.0f, 1.0f), SerializeField]
    private float                       m_MinSmokeAlpha                 = 0.15f; // Transparency level when not baked yet.  

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        SetFilterAlpha();
        SetBurstParticleSystemActive(false);
        ResetMold();
    }

    /// <summary>
    /// Initializes with the specified dessert.
    /// </summary>
    /// <param name="dessert">Dessert.</param>
    public override void Init(RecipeItem dessert)
    {
        base.Init(dessert);
        SetBurstParticleSystemActive(false);
        SetFilterAlpha();
    }

    /// <summary>
    /// Raises the OnNotify event.
    /// </summary>
    /// <param name="subject">Subject.</param>
    /// <param name="args">Arguments.</param>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // Bursts happen only before SUCCESS; any notification from an AnimationEventListener
        // starts one.
        if (m_CurrentState != eState.SUCCESS)
        {
            if (subject is AnimationEventListener)
            {
                this.SetBurstParticleSystemActive(true);
            }
        }
    }

    /// <summary>
    /// Initializes this appliance parameters.
    /// </summary>
    protected override void InitializeApplianceParameters()
    {
        // Non-positive steps fall back to defaults, so serialized values above zero are kept.
        if (m_CompletionRatioDecrementStep <= 0)
        {
            m_CompletionRatioDecrementStep = 0.5f;
        }
        if (m_CompletionRatioIncrementStep <= 0)
        {
            m_CompletionRatioIncrementStep = DEFAULT_COMPLETION_RATIO_INCREMENT_STEP;
        }
    }

    /// <summary>
    /// Behaves normal state.
    /// </summary>
    protected override void NormalStateBehaviour()
    {
        base.NormalStateBehaviour();
        UpdateMoldRising();
    }

    /// <summary>
    /// Increases the completion ratio.
    /// </summary>
    protected override void IncreaseCompletion()
    {
        base.IncreaseCompletion();
        // Filter and smoke are refreshed on every ratio change in either direction.
        SetFilterAlpha();
        SetSmokeAlpha();
    }

    /// <summary>
    /// Decreases the completion ratio.
    /// </summary>
    protected override void DecreaseCompletion()
    {
        base.DecreaseCompletion();
        SetFilterAlpha();
        SetSmokeAlpha();
    }

    /// <summary>
    /// Updates the mold rising offset with the current tap mechanic state.
    /// </summary>
    protected virtual void UpdateMoldRising()
    {
        if (m_Dessert != null)
        {
            MoldInOven _Mold = m_Dessert.GetComponent<MoldInOven>();
            if (_Mold != null && m_CurrentState == eState.OK)
            {
                // The rise is the fraction of the OK time needed to resolve; e.g. 3 of 6 seconds
                // gives 0.5.
                _Mold.UpdateRise(m_TapMechanicTimeSpentInOKState / m_TapMechanicTimeToWinOrFail);
            }
        }
    }

    private void SetBurstParticleSystemActive(bool isActive)
    {
        if (m_BurstParticleSystem != null)
        {
            // The system restarts from time 0 whenever it exists; isActive only switches emission,
            // so false leaves it playing without emitting new particles.
            m_BurstParticleSystem.Play();
            m_BurstParticleSystem.time = 0;
            m_BurstParticleSystem.enableEmission = isActive;
        }
    }

    private void ResetMold()
    {
        MoldInOven _Mold = m_Dessert.GetComponent<MoldInOven>();
        if (_Mold != null)
        {
            _Mold.Reset();
        }
    }

    private void SetFilterAlpha()
    {
        if (m_Filter != null)
        {
            // Goes linearly from the minimum at ratio 0 to opaque at ratio 1; e.g. 0.3 + 0.7 × 0.5
            // = 0.65.
            float alpha = m_MinFilterAlpha + ((1f - m_MinFilterAlpha) * m_CompletionRatio);
            // Reading renderer.material gives this renderer its own material instance, so other
            // users of the shared material are unaffected.
            SetMaterialAlpha(m_Filter.renderer.material, alpha);
        }
    }

    private void SetMaterialAlpha(Material targetMaterial, float alpha)
    {
        if (targetMaterial == null)
        {
            Debug.LogWarning("Material is null.", gameObject);
            return;
        }

        Color color = targetMaterial.color;
        color.a = alpha;
        targetMaterial.color = color;
    }

    private void SetSmokeAlpha()
    {
        if (m_OvenSmoke != null)
        {
            // Same mapping as the filter: with a minimum of 0.15 and a ratio of 0.2, alpha is 0.15
            // + 0.85 × 0.2 = 0.32.
            float alpha = m_MinSmokeAlpha + ((1f - m_MinSmokeAlpha) * m_CompletionRatio);
            m_OvenSmoke.SetAlpha(alpha);
        }
    }
}
