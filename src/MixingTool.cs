/*
 * Turns a drag of the tool around the mixture into mixing progress. Touch callbacks from
 * m_TouchableObject arrive through OnNotify. On each move, the tool's angle around the current
 * mixture volume is measured, the tool is kept inside a circular or elliptical limit, the absolute
 * change in angle is added to m_TotalAngle, and the mixture is mixed while the tool tilts.
 * MixedRatio is m_TotalAngle divided by the completion angle. Reaching the completion angle raises
 * MixingFinished, and with ExplosionOnFail, going past it by the extra angle raises
 * MixingExplosion once and locks the tool.
 */
using UnityEngine;

/// <summary>
/// Mixing tool that can be use in mixing steps for mixing, creaming
/// </summary>
public class MixingTool : ApplianceTool
{
    /// <summary>
    /// Tilt in degrees around z that OnMixing applies when the tool is at the full mixing distance
    /// from the centre.
    /// </summary>
    public const float MAX_TILTING_ANGLE = -20f;
    /// <summary>
    /// Margin subtracted from the mixture diameter to get m_MaxMixingDistance.
    /// </summary>
    protected const float MAX_MIXING_MOVEMENT_THRESHOLD = 60.0f;
    /// <summary>
    /// Lowest diameter used for the distance limit; smaller mixtures are treated as this size.
    /// </summary>
    protected const float MIN_MIXING_MOVEMENT_THRESHOLD = 100.0f;

    /// <summary>
    /// Shared by all instances: true from touch began until touch ended on any tool.
    /// </summary>
    public static bool MixingToolUsed = false;
    public float m_OffSetFromBorder;
    public bool m_UseEllipticalMovement;
    public float m_AssetFadeDistance;

    /// <summary>
    /// The mixing offset.
    /// </summary>
    public Vector3 m_MixingOffset = Vector3.zero;

    /// <summary>
    /// The elliptical radii. X is minor Y is major
    /// </summary>
    public Vector2 m_EllipticalRadii = Vector2.zero;

    public bool m_UseFading = true;
    public HintAnimation m_HintAnimation;

    public BakingTouchableObject m_TouchableObject;

    public BudgeSprite m_ToolSprite;

    /// <summary>
    /// Component of the fade transform
    /// </summary>
    public Transform m_ToolComponentToFade;

    public Transform m_FadingStartAnchor;

    public AudioClip m_MixingStartSFX;

    public AudioClip m_MixingMoveSFX;
    
    protected Shader m_MixtureShaderClipping;

    protected ScalableMixture m_Mixture;

    protected Volume m_MixtureVolume;

    protected bool m_ExplosionOnFail;

    protected bool m_IsExploding;

    protected float m_TotalAngle;

    protected float m_DegreesAmountCompletion;

    protected float m_ExtraDegreesForExplosion;

    protected Transform m_AssetFadeAnchor;

    protected float m_LastAngle;

    protected bool m_MixOnMovement = true;

    protected float m_MaxMixingDistance;

    protected bool m_Tilt = true;

    protected bool m_IsInsideBowl;
    
    public float MixedRatio
    {
        get
        {
            // Progress from 0 to 1; for example, 1800 degrees turned out of 3600 gives 0.5, and
            // anything past 3600 stays at 1.
            return Mathf.Clamp01(m_TotalAngle / m_DegreesAmountCompletion);
        }
    }

    public float DegreesAmountCompletion
    {
        get
        {
            return m_DegreesAmountCompletion;
        }
        set
        {
            m_DegreesAmountCompletion = value;
        }
    }

    public float TotalAngle
    {
        get
        {
            return m_TotalAngle;
        }
    }

    public float ExtraDegreesForExplosion
    {
        get
        {
            return m_ExtraDegreesForExplosion;
        }
    }

    public ScalableMixture ScalableMixture
    {
        get
        {
            return m_Mixture;
        }
        set
        {
            m_Mixture = value;
        }
    }

    public Volume MixtureVolume
    {
        set
        {
            m_MixtureVolume = value;
            if (m_MixtureVolume != null)
            {
                // Sets the drag limit from the mixture size. A size of 80 is raised to 100, and
                // 100 - 60 gives a limit of 40; a size of 250 gives 190. The same formula runs
                // again in OnMixing.
                float diameter = Mathf.Max(m_Mixture.GetHighestVolumeSize(), MIN_MIXING_MOVEMENT_THRESHOLD);
                m_MaxMixingDistance = Mathf.Clamp(diameter - MAX_MIXING_MOVEMENT_THRESHOLD, 0.0f, diameter);
            }
        }
    }

    public Transform AssetFadeAnchor
    {
        set
        {
            m_AssetFadeAnchor = value;
        }
    }

    public bool IsInsideBowl
    {
        get
        {
            return m_IsInsideBowl;
        }
        set
        {
            m_IsInsideBowl = value;
        }
    }

    public bool ExplosionOnFail
    {
        get
        {
            return m_ExplosionOnFail;
        }
        set
        {
            m_ExplosionOnFail = value;
        }
    }

    protected virtual void Awake()
    {
        // The tool does not react to touch until EnableAppliance(true) turns it on.
        m_TouchableObject.IsActive = false;

        m_MixtureShaderClipping = Shader.Find("Budge Studios/Generic Clip Height Fade");
        // The completion angle and the extra angle for an explosion come from configuration under
        // these keys, passed with 3600 and 2160, so by default an explosion starts at 5760
        // degrees.
        m_DegreesAmountCompletion = ConfigurationManager.Instance.GetFloatValue("MixingCompletionAngle", 3600);
        m_ExtraDegreesForExplosion = ConfigurationManager.Instance.GetFloatValue("ManualMixingExtraAngleForExplosion", 2160);

        // With no part chosen for fading, the whole tool fades.
        if (m_ToolComponentToFade == null)
        {
            m_ToolComponentToFade = this.transform;
        }
    }

    protected virtual void LateUpdate()
    {
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

        // The fade shader settings are applied again every frame while a fade anchor is set, so
        // they follow the tool's current bounds.
        if (m_AssetFadeAnchor != null)
        {
            ApplyShader();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        m_TouchableObject = null;
        m_AssetFadeAnchor = null;
        m_MixtureShaderClipping = null;
        m_Mixture = null;
        m_MixtureVolume = null;
        m_HintAnimation = null;
    }

    #region ApplianceTool implementation
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject is BakingTouchableObject && args is TouchableComponent.TouchableComponentState)
        {
            TouchableComponent.TouchableComponentState touchState = (TouchableComponent.TouchableComponentState)args;

            #region Touch Related Events

            switch (touchState)
            {
                case TouchableComponent.TouchableComponentState.TouchBegan:
                    OnToolTouchBegan();
                    break;

                case TouchableComponent.TouchableComponentState.TouchMoved:
                    OnToolTouchMoved();
                    break;

                case TouchableComponent.TouchableComponentState.TouchEnded:
                    OnToolTouchEnded();
                    break;
            }

            #endregion

        }
    }

    public virtual Vector3 ToolBottomPosition()
    {

        // Horizontal centre and lowest point of the sprite's rendered bounds.
        return new Vector3(m_ToolSprite.renderer.bounds.center.x, m_ToolSprite.renderer.bounds.min.y, m_ToolSprite.renderer.bounds.center.z);
    }

    public override void EnableAppliance(bool enabled)
    {
        base.EnableAppliance(enabled);

        m_TouchableObject.IsActive = enabled;

        if (enabled && m_HintAnimation != null)
        {
            m_HintAnimation.StartAnimation();
        }
    }

    public override void OnStepChange()
    {
        // Touches are cancelled before MixingExit is sent so that no drag callbacks arrive during
        // the step change.
        TouchManager.Instance.CancelAllTouches();
        NotifyObservers(MixingToolController.eMixingEvent.MixingExit);
    }

    public override bool IsReadyToExit()
    {
        // The step can be left only once the tool is out of the bowl.
        return !IsInsideBowl;
    }

    public override void Reset()
    {
        base.Reset();

        // Clears progress and the explosion lock; the distance limit and the last angle are set
        // again on the next touch.
        m_TotalAngle = 0.0f;
        m_IsExploding = false;
    }
    #endregion

    #region Utilities

    protected virtual void OnToolTouchBegan()
    {
        MixingToolUsed = true;

        if (m_HintAnimation != null)
        {
            m_HintAnimation.StopAnimation();
        }

        // The starting angle becomes the reference for the first move's change in angle.
        m_LastAngle = GetAngle(m_TouchableObject.transform.position);

        if (!AudioManager.Instance.IsSFXPlaying(m_MixingStartSFX))
        {
            AudioManager.Instance.PlaySFX(m_MixingStartSFX);
        }

        NotifyObservers(MixingToolController.eMixingEvent.MixingBegan);
    }

    protected virtual void OnToolTouchMoved()
    {
        float toolAngle = GetAngle(m_TouchableObject.transform.position);
        // DeltaAngle takes the shortest signed difference, so going from 170 to -170 degrees
        // counts as 20, not -340.
        float deltaAngle = Mathf.DeltaAngle(m_LastAngle, toolAngle);

        float angle = Mathf.Deg2Rad * toolAngle;
        // Unit direction from the mixture centre toward the tool, used to pull the tool back onto
        // the limit.
        Vector3 normalDirection = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f);

        // The volume is chosen again on every move, and the setter recomputes m_MaxMixingDistance;
        // the angle above still used the previous volume.
        MixtureVolume = m_Mixture.GetHighestContentVolumeBetweenLiquidAndMixedPowder();

        // Uses the volume's x and y with the tool's own z, so the distance is measured in the
        // tool's plane.
        Vector3 clampedMixtureCenter = new Vector3(m_MixtureVolume.m_Volume.position.x, m_MixtureVolume.m_Volume.position.y, transform.position.z);

        float distance = Vector3.Distance(clampedMixtureCenter, m_TouchableObject.transform.position);
        float maxDistance = m_MaxMixingDistance - m_OffSetFromBorder;

        // With elliptical movement on, this replaces the circular limit, including the border
        // offset, with the ellipse radius in the tool's direction.
        CalculatedEllipticalMovement(clampedMixtureCenter, ref maxDistance);

        if (distance > maxDistance)
        {
            m_TouchableObject.transform.position = clampedMixtureCenter + normalDirection * maxDistance;
        }

        // The move sound starts only when the angle actually changed and the sound is not already
        // playing.
        if (m_LastAngle != toolAngle && !AudioManager.Instance.IsSFXPlaying(m_MixingMoveSFX))
        {
            AudioManager.Instance.PlaySFX(m_MixingMoveSFX);
        }

        m_LastAngle = toolAngle;

        if (m_MixOnMovement)
        {
            // Progress and mixture turbulence are skipped when m_MixOnMovement is off, but
            // observers are still told about the move.
            OnMixing(deltaAngle, m_TouchableObject.DeltaTime);
        }

        NotifyObservers(MixingToolController.eMixingEvent.Mixing);
    }

    protected virtual void OnToolTouchEnded()
    {
        MixingToolUsed = false;

        // A drag released before completion restarts the hint and reports MixingStopped; a
        // completed drag disables touch instead.
        if (MixedRatio < 1.0f)
        {
            if (m_HintAnimation != null)
            {
                m_HintAnimation.StartAnimation();
            }

            NotifyObservers(MixingToolController.eMixingEvent.MixingStopped);
        }
        else
        {
            m_TouchableObject.IsActive = false;
        }

        if (AudioManager.Instance.IsSFXPlaying(m_MixingStartSFX))
        {
            AudioManager.Instance.StopSFX(m_MixingStartSFX);
        }

        if (AudioManager.Instance.IsSFXPlaying(m_MixingMoveSFX))
        {
            AudioManager.Instance.StopSFX(m_MixingMoveSFX);
        }

        // MixingEnd is not sent once an explosion has started.
        if (!m_IsExploding)
        {
            NotifyObservers(MixingToolController.eMixingEvent.MixingEnd);
        }
    }

    protected virtual float GetAngle(Vector3 toolPosition)
    {
        Vector3 direction = GetDirection(toolPosition);

        // Angle in degrees from -180 to 180 around the mixture centre; with no volume the
        // direction is zero and Atan2(0, 0) gives 0.
        return Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
    }

    protected virtual Vector3 GetDirection(Vector3 toolPosition)
    {
        return (m_MixtureVolume == null) ? Vector3.zero : (toolPosition - m_MixtureVolume.m_Volume.position).normalized;
    }

    /// <summary>
    /// Applies the shader.
    /// </summary>
    protected virtual void ApplyShader()
    {
        if (m_MixtureShaderClipping != null && m_UseFading)
        {
            // Each renderer under the fade component gets the clipping shader. The fade starts at
            // the anchor's height and ends at the renderer's own top.
            Renderer[] renderers = m_ToolComponentToFade.GetComponentsInChildren<Renderer>();

            for (int index = 0; index < renderers.Length; index++)
            {
                Renderer toolRenderer = renderers[index];

                if (toolRenderer.material != null)
                {
                    toolRenderer.material.shader = m_MixtureShaderClipping;
                    toolRenderer.material.SetFloat("_PositionMin", m_AssetFadeAnchor.position.y);
                    toolRenderer.material.SetFloat("_PositionMax", toolRenderer.bounds.max.y);
                    toolRenderer.material.SetFloat("_FadeDistance", m_AssetFadeDistance);
                }
            }
        }
    }

    protected virtual void AddTotalAngle(float angle)
    {
        // Clamping between 0 and the value adds only positive amounts; a negative angle adds 0.
        m_TotalAngle += Mathf.Clamp(angle, 0, angle);
        
        // Once the explosion threshold is passed, the completion branch is no longer reached, so
        // MixingFinished stops being sent.
        if (m_ExplosionOnFail && m_TotalAngle >= (m_DegreesAmountCompletion + m_ExtraDegreesForExplosion))
        {
            // m_IsExploding makes the explosion fire once per run; touch is cancelled and disabled
            // so the drag ends right away.
            if (!m_IsExploding)
            {
                m_IsExploding = true;

                NotifyObservers(MixingToolController.eMixingEvent.MixingExplosion);

                TouchManager.Instance.CancelAllTouches();
                m_TouchableObject.IsActive = false;

            }
        }
        else if (m_TotalAngle >= m_DegreesAmountCompletion)
        {
            // MixingFinished is raised again on every later call once the completion angle is
            // reached, so observers must ignore repeats.
            NotifyObservers(MixingToolController.eMixingEvent.MixingFinished);
        }
    }

    protected virtual void OnMixing(float deltaAngle, float deltaTime)
    {
        // Signed speed in degrees per unit of the touch's delta time, passed to the mixture
        // together with the signed change.
        float angularVelocity = deltaAngle / deltaTime;

        //Update total angle offset
        AddTotalAngle(Mathf.Abs(deltaAngle));

        //Apply mixing turbulences
        m_Mixture.Mix(angularVelocity, deltaAngle, MixedRatio);

        float diameter = m_Mixture.GetHighestVolumeSize();

        if (diameter < MIN_MIXING_MOVEMENT_THRESHOLD)
        {
            diameter = MIN_MIXING_MOVEMENT_THRESHOLD;
        }

        m_MaxMixingDistance = Mathf.Clamp(diameter - MAX_MIXING_MOVEMENT_THRESHOLD, 0.0f, diameter);

        if (m_MaxMixingDistance > 0 && m_Tilt)
        {
            // The tool's horizontal offset from the centre as a share of the limit. For example,
            // centre x 0, tool x -50 and a limit of 100 give 0.5, which gives a tilt of -10
            // degrees; offsets past the limit keep the full -20, because Lerp clamps.
            float percentage = (m_MixtureVolume.m_Volume.position.x - m_TouchableObject.transform.position.x) / m_MaxMixingDistance;
            float tiltRot = Mathf.Lerp(0, MAX_TILTING_ANGLE, Mathf.Abs(percentage)) * (percentage < 0 ? -1 : 1);

            m_TouchableObject.transform.localEulerAngles = new Vector3(m_TouchableObject.transform.localEulerAngles.x, m_TouchableObject.transform.localEulerAngles.y, tiltRot);
        }
    }

    protected void CalculatedEllipticalMovement(Vector3 mixtureCenter, ref float maxDistance)
    {
        if (!m_UseEllipticalMovement)
        {
            return;
        }

        Vector2 offset = new Vector2(m_TouchableObject.transform.position.x - mixtureCenter.x, m_TouchableObject.transform.position.y - mixtureCenter.y);
        // Squared slope of the tool's direction, that is tan² of its angle, used to find where
        // that ray meets the ellipse.
        float radiaAngle = offset.y / offset.x;
        radiaAngle *= radiaAngle;

        float squaredMinorRadius = m_EllipticalRadii.x * m_EllipticalRadii.x;
        float squaredMajorRadius = m_EllipticalRadii.y * m_EllipticalRadii.y;

        // Solves x²/minor² + y²/major² = 1 along the ray, with the minor radius on x. For radii
        // (3, 5) and offset (1, 1), x = y = √(225/34) ≈ 2.57, so the limit is about 3.64.
        float xPos = Mathf.Sqrt((squaredMinorRadius * squaredMajorRadius) / (squaredMajorRadius + (squaredMinorRadius * radiaAngle)));

        // Both roots come out positive; the signs are taken back from the offset so the point lies
        // in the tool's quadrant.
        if (offset.x < 0)
        {
            xPos *= -1;
        }

        float yPos = Mathf.Sqrt((radiaAngle * squaredMinorRadius * squaredMajorRadius) / (squaredMajorRadius + (radiaAngle * squaredMinorRadius)));

        if (offset.y < 0)
        {
            yPos *= -1;
        }

        maxDistance = Vector3.Distance(Vector3.zero, new Vector3(xPos, yPos, 0.0f));
    }
    #endregion
}
