/*
 * Drives a blender: each blending update passes the mix ratio to the shared bowl logic, runs a
 * start clip that hands over to a looping cycle clip at the caller's speed, and fades out flagged
 * layers early in the step. ResetBlendingStep restores everything: layers shown with zero mix, the
 * bowl reset, the start clip frozen at speed zero and the end clip stopped. Special ingredients
 * load from a fixed blender path and go to the BlenderLayerController, which stacks them itself,
 * so the base z-stacking is skipped. On a step change the end clip plays or the blender meshes
 * fade.
 */
using UnityEngine;

public class BlenderContentController : BowlContentController
{
    #region Fields

    /// <summary>
    /// Resource path used by LoadSpecialIngredient in place of the base class's serialized
    /// m_LayerPath.
    /// </summary>
    protected const string LAYER_PATH = "SpecialIngredient/IngredientLayer/Blender";

    protected const float LAYER_FADE_OUT_DURATION = 0.5f;

    [SerializeField]
    protected BlenderLayerController m_BlenderLayerController;

    [SerializeField]
    protected Animation m_BlenderAnimation;

    [SerializeField]
    protected string m_BlenderStartAnimationName = string.Empty;

    [SerializeField]
    protected string m_BlenderEndAnimationName = string.Empty;

    [SerializeField]
    protected string m_BlenderCycleAnimationName = string.Empty;

    /// <summary>
    /// Seconds of blending over which flagged layers fade out; the ratio is traced in
    /// UpdateBlendingAnimation.
    /// </summary>
    [SerializeField]
    protected float m_LayerFadeOutDuration = LAYER_FADE_OUT_DURATION;

    [SerializeField]
    protected bool m_ForceExplosionColor;

    [SerializeField]
    protected Color m_ExplosionColor = Color.white;

    [SerializeField]
    protected bool m_UseContentExplosionColor;

    /// <summary>
    /// Makes StartBlenderAnimation run once per blending step; cleared in ResetBlendingStep.
    /// </summary>
    protected bool m_BlenderAnimationStarted;

    /// <summary>
    /// When set, OnStepChanged and PlayEndBlenderAnimation can fade the blender's meshes to
    /// transparent over m_FadeBlenderAnimationEndDuration seconds instead of playing an end clip.
    /// </summary>
    [SerializeField]
    private bool m_FadeBlenderAnimationEnd;

    [SerializeField]
    private float m_FadeBlenderAnimationEndDuration = 1.0f;

    #endregion
    #region Methods

    public bool ForceExplosionColor
    {
        get
        {
            return m_ForceExplosionColor;
        }
    }

    public Color ExplosionColor
    {
        get
        {
            return m_ExplosionColor;
        }
    }

    public bool UseContentExplosionColor
    {
        get
        {
            return m_UseContentExplosionColor;
        }
    }

    protected override void Start()
    {
        base.Start();

        // Runs right after the base has cached the Bowl, so the first blend starts from shown
        // layers and a frozen start clip.
        ResetBlendingStep();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_BlenderAnimation = null;
    }

    /// <summary>
    /// Uses m_BlenderLayerController without a null check, so it must be assigned. The tint is
    /// recomputed after the mix ratios drop to zero and before the bowl resets.
    /// </summary>
    public virtual void ResetBlendingStep()
    {
        m_BlenderLayerController.ShowLayers();

        foreach(BlenderLayer layer in m_BlenderLayerController.Layers)
        {
            layer.MixedRatio = 0f;
        }

        Bowl bowl = GetComponent<Bowl>();

        if(bowl != null)
        {
            bowl.UpdateAverageTint();
            bowl.Reset();
        }
        
        m_BlenderAnimationStarted = false;

        // Clearing the started flag before this means the next UpdateBlendingAnimation plays the
        // start clip again.
        ResetAnimation();
    }

    /// <summary>
    /// The mix ratio is timer/duration, so duration 3 and timer 1.5 give every special ingredient
    /// OnMixed(0.5); a zero duration yields an infinite or NaN float rather than an exception.
    /// </summary>
    public virtual void UpdateBlendingAnimation(float speed, float timer, float duration)
    {
        OnMixingAction(timer / duration);

        if(m_BlenderAnimation != null)
        {
            if(!m_BlenderAnimationStarted)
            {
                m_BlenderAnimationStarted = true;
                
                StartBlenderAnimation();
            }
            
            SetBlenderAnimationSpeed(speed);
        }

        // The hide ratio climbs from 0 toward 1 over the fade duration: with 0.5 seconds, timer
        // 0.25 gives 0.5; once timer reaches 0.5 or more the value passed is 0.
        HideLayers(timer < m_LayerFadeOutDuration ? timer / m_LayerFadeOutDuration : 0f);
    }

    public override Vector3 GetBottomPosition()
    {
        // Blender content sits at the topmost stacked layer, or at the bottom anchor when no layer
        // has been added.
        return m_BlenderLayerController == null ? base.GetBottomPosition() : m_BlenderLayerController.GetLastLayerPosition();
    }

    /// <summary>
    /// The end clip plays only if it is named and not already playing; otherwise the meshes fade
    /// when m_FadeBlenderAnimationEnd is set.
    /// </summary>
    public virtual void OnStepChanged()
    {
        if(m_BlenderAnimation != null && !m_BlenderAnimation.IsPlaying(m_BlenderEndAnimationName) && !string.IsNullOrEmpty(m_BlenderEndAnimationName))
        {
            m_BlenderAnimation.Play(m_BlenderEndAnimationName);
        }
        else if(null != m_BlenderAnimation && m_FadeBlenderAnimationEnd)
        {
            FadeBlenderAnimation();
        }
    }

    public virtual void StopAnimatedLayers()
    {
    }

    /// <summary>
    /// Unlike OnStepChanged, this restarts the end clip even while it is playing and forces its
    /// speed to 1 first.
    /// </summary>
    public virtual void PlayEndBlenderAnimation()
    {
        if(m_BlenderAnimation != null)
        {
            if(!string.IsNullOrEmpty(m_BlenderEndAnimationName))
            {
                m_BlenderAnimation[m_BlenderEndAnimationName].speed = 1f;
                m_BlenderAnimation.Play(m_BlenderEndAnimationName);
            }
            else if(null != m_BlenderAnimation && m_FadeBlenderAnimationEnd)
            {
                FadeBlenderAnimation();
            }
        }
    }

    protected override SpecialIngredient LoadSpecialIngredient(string ingredientType)
    {
		return RecipeAssetsLoader.LoadAssetItem<SpecialIngredient>(ingredientType, LAYER_PATH);
    }

    protected override void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
    {
        base.OnSpecialIngredientAdded(specialIngredient);

        if (m_BlenderLayerController != null)
        {
            m_BlenderLayerController.OnSpecialIngredientAdded(specialIngredient);
        }
    }

    protected override void OnSpecialIngredientRemoved(SpecialIngredient specialIngredient)
    {
        base.OnSpecialIngredientRemoved(specialIngredient);
        
        if (m_BlenderLayerController != null)
        {
            m_BlenderLayerController.OnSpecialIngredientRemoved(specialIngredient);
        }
    }

    /// <summary>
    /// Left empty so the base z-stacking and parenting do not apply;
    /// BlenderLayerController.AddLayer parents and places blender layers instead.
    /// </summary>
    protected override void PositionSpecialIngredient(SpecialIngredient specialIngredient)
    {
    }

    protected virtual void StartBlenderAnimation()
    {
        if(m_BlenderAnimation != null && !string.IsNullOrEmpty(m_BlenderStartAnimationName))
        {
            m_BlenderAnimation.Play(m_BlenderStartAnimationName);
        }
    }

    /// <summary>
    /// Speed goes to the start clip while it plays; once it has ended, the cycle clip is started if
    /// needed and takes the speed, so start hands over to the loop without a separate call.
    /// </summary>
    protected virtual void SetBlenderAnimationSpeed(float speed)
    {
        if(m_BlenderAnimation != null)
        {
            if(m_BlenderAnimation.IsPlaying(m_BlenderStartAnimationName))
            {
                m_BlenderAnimation[m_BlenderStartAnimationName].speed = speed;
            }
            else if(!string.IsNullOrEmpty(m_BlenderCycleAnimationName))
            {
                if(!m_BlenderAnimation.IsPlaying(m_BlenderCycleAnimationName))
                {
                    m_BlenderAnimation.Play(m_BlenderCycleAnimationName);
                }

                m_BlenderAnimation[m_BlenderCycleAnimationName].speed = speed;
            }
        }
    }

    /// <summary>
    /// Each named clip is checked; a missing one logs an error and returns, leaving later clips and
    /// the mesh alpha untouched. The start clip is played at speed zero so it holds until
    /// SetBlenderAnimationSpeed gives it a speed.
    /// </summary>
    protected virtual void ResetAnimation()
    {
        if(m_BlenderAnimation != null)
        {
            if(!string.IsNullOrEmpty(m_BlenderStartAnimationName))
            {
                if(null == m_BlenderAnimation[m_BlenderStartAnimationName])
                {
                    Debug.LogError(string.Format("m_BlenderAnimation is missing clip: {0}", m_BlenderStartAnimationName), gameObject);
                    return;
                }

                m_BlenderAnimation[m_BlenderStartAnimationName].speed = 0f;

                m_BlenderAnimation.Play(m_BlenderStartAnimationName);
            }

            if(!string.IsNullOrEmpty(m_BlenderCycleAnimationName))
            {
                if(null == m_BlenderAnimation[m_BlenderCycleAnimationName])
                {
                    Debug.LogError(string.Format("m_BlenderAnimation is missing clip: {0}", m_BlenderCycleAnimationName), gameObject);
                    return;
                }

                m_BlenderAnimation[m_BlenderCycleAnimationName].speed = 0f;
            }

            if(!string.IsNullOrEmpty(m_BlenderEndAnimationName))
            {
                if(null == m_BlenderAnimation[m_BlenderEndAnimationName])
                {
                    Debug.LogError(string.Format("m_BlenderAnimation is missing clip: {0}", m_BlenderEndAnimationName), gameObject);
                    return;
                }

                m_BlenderAnimation.Stop(m_BlenderEndAnimationName);
            }

            ResetFadedBlenderAnimation();
        }
    }

    protected virtual void HideLayers(float ratio)
    {
        m_BlenderLayerController.HideLayers(ratio);
    }

    /// <summary>
    /// Restores alpha 1 on every child mesh, undoing FadeBlenderAnimation. Reading
    /// renderer.material gives each renderer its own material instance, so the change affects only
    /// this blender.
    /// </summary>
    private void ResetFadedBlenderAnimation()
    {
        MeshRenderer[] renderers = m_BlenderAnimation.GetComponentsInChildren<MeshRenderer>();
        Color color;

        foreach (MeshRenderer renderer in renderers)
        {
            color = renderer.material.color;
            color.a = 1;
            renderer.material.color = color;
        }
    }

    /// <summary>
    /// Starts an iTween alpha fade to 0 on each child mesh; only ResetFadedBlenderAnimation brings
    /// the alpha back.
    /// </summary>
    private void FadeBlenderAnimation()
    {
        MeshRenderer[] renderers = m_BlenderAnimation.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer renderer in renderers)
        {
            iTween.FadeTo(renderer.gameObject, 0, m_FadeBlenderAnimationEndDuration);
        }
    }
    #endregion
}
