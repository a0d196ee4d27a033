/*
 * Moves a mixing tool into a bowl's mixture, relays the tool's mixing events, and runs the
 * fail-and-reset cycle. Init records the mixture's starting volume states and subscribes to the
 * tool. MoveToolToBowl then tweens the tool above the mixture and, through iTween completion
 * callbacks, down into the highest volume, where it is parented and enabled. OnNotify feeds the
 * tool's mixed ratio to the mixture and bowl content, drives audio, shake and explosion, and
 * forwards each event to this controller's own observers. After an explosion, Update waits for the
 * animation and a delay, then restores the recorded mixture and sends the tool back to the top.
 */
using UnityEngine;
using System.Collections;

public class MixingToolController : SubjectObserver
{
    public const float TOOL_MOVEMENT_VELOCITY = 650f;
	
	// Destination ration of mixing spoon if it's over a mixture (half way by default)
	protected const float MIXING_SPOON_DESTINATION_RATIO = 0.45f;
	
	protected const float TOOL_ROTATION_VELOCITY = 25f;
	/// <summary>
	/// Z angle in degrees that non-automatic tools are rotated to while they descend into the
	/// mixture, at TOOL_ROTATION_VELOCITY.
	/// </summary>
	protected const float MIXING_TOOL_START_ANGLE = -15f;
    protected const string EXPLOSION_ANIMATION_NAME = "explosion";
    /// <summary>
    /// Default delay in seconds, counted only after the explosion animation stops, before the
    /// mixture and tool are reset.
    /// </summary>
    protected const float TIME_BETWEEN_FAIL_AND_RESET = 0.5f;
    /// <summary>
    /// Used by Shake: the amplitude scales the overshoot fraction into a horizontal offset, and the
    /// speed multiplies the tool's total angle inside the sine.
    /// </summary>
    protected const float SHAKE_AMPLITUDE_MODIFIER = 20f;
    protected const float SHAKE_SPEED_MODIFIER = 50f;
    /// <summary>
    /// Events raised by the tool and forwarded by this controller; the controller also raises
    /// Reset, MixingToolReady, MixingToolReadyToExit and MixingToolRemoved itself.
    /// </summary>
    public enum eMixingEvent
    {
        Reset = 0,
        MixingToolReady,
        MixingBegan,
        Mixing,
        MixingEnd,
        MixingStopped,
        MixingFinished,
        MixingExplosion,
        MixingToolReadyToExit,
        MixingToolRemoved,
        MixingExit
    };
	
	public float m_MixingToolDestinationRatio = MIXING_SPOON_DESTINATION_RATIO;
	
    public float m_ToolMovementVelocity = TOOL_MOVEMENT_VELOCITY;
    
	/// <summary>
	/// When true, Init passes it to the tool and MixingFinished events shake the bowl; a false
	/// value is never copied to the tool.
	/// </summary>
	public bool m_ExplosionOnFail;
    
    public float m_TimeBetweenFailAndReset = TIME_BETWEEN_FAIL_AND_RESET;

	public Animation m_ExplosionAnimation;
	
	public AudioClip m_ExplosionSFX;
	
	public BakingFlash m_FlashAnimation;
	
	public AudioClip m_MixingSFX;
	
	public AudioClip[] m_RandomSFX;
	
	/// <summary>
	/// Keeps a second random sound sequence from starting while one is running; PlayNextRandomSFX
	/// and StopRandomSFX clear it.
	/// </summary>
	public bool m_PlayingRandomSFX = false;
	
	protected string m_ExplosionAnimationName = EXPLOSION_ANIMATION_NAME;
	
	// Protected attributes
    protected MixingTool m_MixingTool;
    protected Bowl m_Bowl;
	protected MixingSceneSetup m_SceneSetup;
    protected ScalableMixture m_Mixture;

    /// <summary>
    /// Cleared when an explosion starts and set by ResetMixture when a mixture is present.
    /// </summary>
    protected bool m_IsMixtureReset;
    protected bool m_IsExploding = false;
    /// <summary>
    /// Explosion reset countdown in seconds; Update decrements it only while exploding and after
    /// the explosion animation has stopped.
    /// </summary>
    protected float m_ReplayabilityResetTimer;

    /// <summary>
    /// Snapshot taken in Init and written back by ResetMixture; the bowl position is also the rest
    /// point that Shake oscillates around.
    /// </summary>
    protected Vector3 m_InitialBowlPosition;
    protected bool m_InitialLiquidMixtureIsMixed;
    protected bool m_InitialPowderMixtureIsMixed;
    protected Vector3 m_InitialMixedPowderLocalScale = Vector3.zero;
    protected bool m_InitialMixedPowderMixtureIsMixed;
    protected float m_InitialLiquidMixtureRatio;
    protected float m_InitialPowderMixtureRatio;
    protected float m_InitialMixedPowerMixtureRatio;

    public MixingTool MixingTool
    {
        get { return m_MixingTool; }
    }

    public ScalableMixture ScalableMixture
    {
        get { return m_Mixture; }
    }

    public float MixingRatio
    {
        // Returns 0 until Init has attached a tool.
        get { return (m_MixingTool != null) ? m_MixingTool.MixedRatio : 0f; }
    }

    public bool Exploding
    {
        get { return m_IsExploding; }
    }

    /// <summary>
    /// The mixture is taken only if the bowl's current content is a ScalableMixture; otherwise
    /// m_Mixture stays null, and of the mixture users only the MixingEnd branch and ResetMixture
    /// check for that.
    /// </summary>
    protected virtual void Awake()
    {
        m_Bowl = GetComponent<Bowl>();
        if (m_Bowl != null && m_Bowl.BowlContentController != null && m_Bowl.BowlContentController.CurrentBowlContent != null && m_Bowl.BowlContentController.CurrentBowlContent is ScalableMixture)
            m_Mixture = m_Bowl.BowlContentController.CurrentBowlContent as ScalableMixture;
    }

    /// <summary>
    /// Unregisters from the tool so it stops calling OnNotify on this destroyed controller.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_MixingTool != null)
        {
            m_MixingTool.UnregisterObserver(this);
            m_MixingTool = null;
        }

        StopItween();
        m_Bowl = null;
		m_SceneSetup = null;
        m_Mixture = null;

        m_ExplosionAnimation = null;
        m_FlashAnimation = null;
    }

    /// <summary>
    /// Nothing counts down while paused. With a 0.5 s delay at 60 frames per second, the reset runs
    /// about 30 frames after the explosion animation ends, or after the explosion starts when there
    /// is no animation.
    /// </summary>
    protected virtual void Update()
    {
        if(PauseManager.Instance.IsPaused)
            return;
        
        if (m_IsExploding && (m_ExplosionAnimation == null || !m_ExplosionAnimation.isPlaying))
        {
            if (m_ReplayabilityResetTimer <= 0f)
            {
                ResetMixture();
                Reset();
            }
            m_ReplayabilityResetTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Only MixingTool subjects with an eMixingEvent argument are handled. Every such event is
    /// forwarded after the switch, so on MixingEnd observers receive MixingToolReadyToExit or
    /// MixingEnd first, then MixingEnd again.
    /// </summary>
    public override void OnNotify(ISubject subject, System.Object args)
    {
        if (subject is MixingTool && args is eMixingEvent)
        {
            switch ((eMixingEvent)args)
            {
                case eMixingEvent.MixingEnd:
                    // Pushes the tool's mixed ratio into the mixture; a ratio of 1 or more means
                    // the tool has finished and may leave.
                    if (m_Mixture != null)
                        m_Mixture.Mix(0f, 0f, m_MixingTool.MixedRatio);

                    // Check mixing tool is ready to exit
                    if (m_MixingTool.MixedRatio >= 1f)
                        NotifyObservers(eMixingEvent.MixingToolReadyToExit);
                    else
                        NotifyObservers(eMixingEvent.MixingEnd);

                    // Stop the sound audio
                    if (m_MixingSFX != null && AudioManager.Instance.IsSFXPlaying(m_MixingSFX))
                        AudioManager.Instance.StopSFX(m_MixingSFX);
                    
                    // Stop random SFX effects
                    StopRandomSFX();
                    break;

	            case eMixingEvent.MixingFinished:
                    if (m_ExplosionOnFail)
                        Shake();
                break;

                case eMixingEvent.MixingExplosion:
                    // Repeated explosion events during an explosion neither restart the animation
                    // nor reset the countdown.
                    if (!m_IsExploding)
                    {
                        m_IsExploding = true;
                        m_IsMixtureReset = false;
                        if (m_ExplosionAnimation != null)
                        {
                            m_ExplosionAnimation.gameObject.SetActive(true);
                            m_ExplosionAnimation.Play(m_ExplosionAnimationName);
                            OnPlayExplosionAnimation();
                        }
                        
                        // Stop random SFX effects
                        StopRandomSFX();
                    
                        // Play explsion SFX
                        if (m_ExplosionSFX != null)
                            AudioManager.Instance.PlaySFX(m_ExplosionSFX);
                        // The countdown starts here but Update only runs it down once the
                        // explosion animation is no longer playing.
                        m_ReplayabilityResetTimer = m_TimeBetweenFailAndReset;
                    }
                break;

                case eMixingEvent.MixingExit:
                    // A tool inside the bowl is tweened out; otherwise only its running tweens are
                    // stopped.
                    if (m_MixingTool.IsInsideBowl)
                        RemoveToolFromBowl();
                    else
                        StopItween();
                break;

                // Each mixing step updates the bowl content, optionally moves the fade anchor, and
                // starts the mixing loop sound only when it isn't already playing.
                case eMixingEvent.Mixing:
                    m_Bowl.BowlContentController.OnMixingAction(m_MixingTool.MixedRatio);
                    if (m_MixingTool.m_UseFading)
                        UpdateFadeAnchorOnTool();
                    
                    
                    // Play the mixing sound
                    if (m_MixingSFX != null && !AudioManager.Instance.IsSFXPlaying(m_MixingSFX))
                        AudioManager.Instance.PlaySFX(m_MixingSFX);
                    
                    // Play the random SFX effects
                    PlayRandomSFX();
                    
                break;

                // Every other event silences the mixing loop and random sounds.
                default:
                    if (m_MixingSFX != null && AudioManager.Instance.IsSFXPlaying(m_MixingSFX))
                        AudioManager.Instance.StopSFX(m_MixingSFX);
                    
                    // Stop random SFX effects
                    StopRandomSFX();
                break;
            }

            NotifyObservers((eMixingEvent)args);
        }
    }

    /// <summary>
    /// Unparents the tool so it moves in world space, and sends it to its current position plus its
    /// mixing offset at the depth of the scene's start anchor. OnToolRemovedFromBowl runs on
    /// completion. m_SceneSetup comes from MoveToolToBowl.
    /// </summary>
    public virtual void RemoveToolFromBowl()
    {
        if (m_MixingTool != null)
        {
            // Detach spoon parenting
            m_MixingTool.transform.parent = null;

            // Compute mixing destination
            Vector3 mixingToolDestination = m_MixingTool.transform.position + m_MixingTool.m_MixingOffset;
            mixingToolDestination.z = m_SceneSetup.m_MixToolStartAnchor.position.z;

            StopItween();

            Hashtable iTweenMixingParameters = new Hashtable();
            iTweenMixingParameters.Add("position", mixingToolDestination);
            iTweenMixingParameters.Add("easetype", iTween.EaseType.easeInOutQuad);
            iTweenMixingParameters.Add("speed", m_ToolMovementVelocity);
            iTweenMixingParameters.Add("oncomplete", "OnToolRemovedFromBowl");
            iTweenMixingParameters.Add("oncompleteparams", m_MixingTool.gameObject);
            iTweenMixingParameters.Add("oncompletetarget", gameObject);
            iTween.MoveTo(m_MixingTool.gameObject, iTweenMixingParameters);
        }
    }

    /// <summary>
    /// Destroys the tool object immediately and drops the reference, so MixingRatio falls back to
    /// 0.
    /// </summary>
    public virtual void UnloadMixingTool()
    {
        if (m_MixingTool != null)
        {
            DestroyImmediate(m_MixingTool.gameObject);
            m_MixingTool = null;
        }
    }

    /// <summary>
    /// Height H is the tool's fade start anchor minus its bottom. The vertical offset is H times
    /// the ratio, minus offset.y times one minus the ratio, minus H. With H 100, offset.y 20 and
    /// ratio 0.5: 50 - 10 - 100 = -60; ratio 1 gives 0. H comes from m_MixingTool but the offsets
    /// from the argument, and a highest volume is assumed to exist.
    /// </summary>
    public virtual Vector3 GetMixingToolFadeAnchorDestinationInBowl(MixingTool mixingTool)
    {
        // find the highest mixture
        Volume highestVolume = m_Mixture.GetHighestContentVolumeBetweenLiquidAndMixedPowder();
        float ratio = m_Mixture.GetHighestRatioBetweenLiquidAndMixedPowder();

        float maximumRelativeHeight = (m_MixingTool.m_FadingStartAnchor.position.y - m_MixingTool.ToolBottomPosition().y);
        Vector3 offset = new Vector3(mixingTool.m_MixingOffset.x, (maximumRelativeHeight * ratio) - (mixingTool.m_MixingOffset.y * (1f - ratio)) - maximumRelativeHeight, mixingTool.m_MixingOffset.z);
        return highestVolume.m_Volume.position + offset;
    }

    /// <summary>
    /// Lerps between the tool's bottom and its fade start anchor by the highest mixture ratio; with
    /// bottom y 0, anchor y 200 and ratio 0.25, y is 50.
    /// </summary>
    public virtual Vector3 UpdateMixingToolFadeAnchor()
    {
        float ratio = m_Mixture.GetHighestRatioBetweenLiquidAndMixedPowder();
        Vector3 anchorPosition = new Vector3(m_MixingTool.ToolBottomPosition().x, Mathf.Lerp(m_MixingTool.ToolBottomPosition().y, m_MixingTool.m_FadingStartAnchor.position.y, ratio), m_MixingTool.ToolBottomPosition().z);
        return anchorPosition;
    }

    /// <summary>
    /// The snapshot must be taken before any mixing changes the volumes, and needs a non-null
    /// mixture. Registering as observer is what routes tool events into OnNotify.
    /// </summary>
    public virtual void Init(MixingTool mixingTool)
    {
        m_InitialBowlPosition = transform.position;
        m_InitialLiquidMixtureIsMixed = m_Mixture.m_LiquidVolume.IsMixedVolume;
        m_InitialPowderMixtureIsMixed = m_Mixture.m_PowderVolume.IsMixedVolume;
        m_InitialMixedPowderMixtureIsMixed = m_Mixture.m_MixedPowderVolume.IsMixedVolume;

        m_InitialLiquidMixtureRatio = m_Mixture.m_LiquidVolume.Ratio;
        m_InitialPowderMixtureRatio = m_Mixture.m_PowderVolume.Ratio;
        m_InitialMixedPowerMixtureRatio = m_Mixture.m_MixedPowderVolume.Ratio;
        m_InitialMixedPowderLocalScale = m_Mixture.m_MixedPowderVolume.m_Volume.transform.localScale;

        if (mixingTool != null)
        {
            m_MixingTool = mixingTool;

            if (m_ExplosionOnFail)
                m_MixingTool.ExplosionOnFail = m_ExplosionOnFail;

            m_MixingTool.RegisterObserver(this);
        }
    }

    /// <summary>
    /// Stores the scene setup used by the fade anchor and removal code, then starts the two-leg
    /// move into the bowl.
    /// </summary>
    public virtual void MoveToolToBowl(MixingSceneSetup sceneSetup)
    {
		m_SceneSetup = sceneSetup;
        PositionToolToBowlTop();
    }

    protected void UpdateFadeAnchorOnTool()
    {
		if(m_SceneSetup.m_MixToolFadeAnchor != null)
        	m_SceneSetup.m_MixToolFadeAnchor.position = UpdateMixingToolFadeAnchor();
    }
    /// <summary>
    /// Uses the liquid ratio if positive; otherwise the mixed powder's x scale if its ratio is
    /// positive; otherwise 0.
    /// </summary>
    protected float GetVolumeRatio()
    {
        Volume currentVolume = m_Mixture.m_LiquidVolume;
        float ratio = currentVolume.Ratio;
        if (currentVolume.Ratio <= 0f)
        {
            currentVolume = m_Mixture.m_MixedPowderVolume;
            if (currentVolume != null && currentVolume.Ratio > 0f)
                ratio = currentVolume.m_Volume.localScale.x;
            else
                ratio = 0f;
        }
        return ratio;
    }

    /// <summary>
    /// Stops every iTween on the tool object so a new move or rotation does not compete with an
    /// older one.
    /// </summary>
    protected virtual void StopItween()
    {
        if (m_MixingTool != null)
            iTween.Stop(m_MixingTool.gameObject);
    }

    /// <summary>
    /// First leg: the target is the mixture position plus the tool offset, raised by the tool's
    /// height extent, at the depth of the bowl's ingredient anchor. iTween calls the named
    /// completion method on this controller's object, so the string must match the method name.
    /// </summary>
    protected virtual void PositionToolToBowlTop()
    {
        Vector3 mixingToolDestination = m_Mixture.transform.position + m_MixingTool.m_MixingOffset + new Vector3(0f, BakingUtils.GetHeightExtent(m_MixingTool.gameObject), 0f);
        mixingToolDestination.z = m_Bowl.m_AddIngredientAnchor.position.z;
        StopItween();

        Hashtable iTweenMixingParameters = new Hashtable();
        iTweenMixingParameters.Add("position", mixingToolDestination);
        iTweenMixingParameters.Add("easetype", iTween.EaseType.easeInOutQuad);
        iTweenMixingParameters.Add("speed", m_ToolMovementVelocity);
        iTweenMixingParameters.Add("oncomplete", "OnToolPositionnedOverMixture");
        iTweenMixingParameters.Add("oncompleteparams", m_MixingTool.gameObject);
        iTweenMixingParameters.Add("oncompletetarget", gameObject);
        iTween.MoveTo(m_MixingTool.gameObject, iTweenMixingParameters);
    }

    /// <summary>
    /// Second leg: the fade anchor is placed before the descent, and IsInsideBowl is set now, so a
    /// MixingExit during the descent tweens the tool back out.
    /// </summary>
    protected virtual void OnToolPositionnedOverMixture(GameObject toolObject)
    {
        Vector3 mixingToolDestination = GetMixingToolDestinationInBowl(m_MixingTool);
		
        if (m_MixingTool.m_UseFading && m_SceneSetup.m_MixToolFadeAnchor != null)
        {
            m_SceneSetup.m_MixToolFadeAnchor.position = GetMixingToolFadeAnchorDestinationInBowl(m_MixingTool);
            m_MixingTool.AssetFadeAnchor = m_SceneSetup.m_MixToolFadeAnchor;
        }

        m_MixingTool.IsInsideBowl = true;
        StopItween();

        Hashtable iTweenMixingParameters = new Hashtable();
        iTweenMixingParameters.Add("position", mixingToolDestination);
        iTweenMixingParameters.Add("easetype", iTween.EaseType.easeInOutQuad);
        iTweenMixingParameters.Add("speed", m_ToolMovementVelocity);
        iTweenMixingParameters.Add("oncomplete", "OnToolPositionnedInMixture");
        iTweenMixingParameters.Add("oncompleteparams", m_MixingTool.gameObject);
        iTweenMixingParameters.Add("oncompletetarget", gameObject);
        iTween.MoveTo(m_MixingTool.gameObject, iTweenMixingParameters);

        // Rotate mixing tool, in case its not an automatic mixer
        if (!(m_MixingTool is AutomaticMixingTool))
        {
            Hashtable mixingRotationParameters = new Hashtable();
            mixingRotationParameters.Add("rotation", new Vector3(m_MixingTool.transform.localEulerAngles.x, m_MixingTool.transform.localEulerAngles.y, MIXING_TOOL_START_ANGLE));
            mixingRotationParameters.Add("easetype", iTween.EaseType.easeInOutQuad);
            mixingRotationParameters.Add("speed", TOOL_ROTATION_VELOCITY);
            iTween.RotateTo(m_MixingTool.gameObject, mixingRotationParameters);
        }
    }

    /// <summary>
    /// Targets the highest filled volume, or the mixture root when there is none, shifted only by
    /// the tool's z offset.
    /// </summary>
    protected virtual Vector3 GetMixingToolDestinationInBowl(MixingTool mixingTool)
    {
        // find the highest mixture
        Volume highestVolume = m_Mixture.GetHighestContentVolumeBetweenLiquidAndMixedPowder();

        if (highestVolume != null)
            return highestVolume.m_Volume.position + new Vector3(0f, 0f, m_MixingTool.m_MixingOffset.z);
        return m_Mixture.transform.position + new Vector3(0f, 0f, m_MixingTool.m_MixingOffset.z);
    }

    /// <summary>
    /// Observers are told the tool is ready before it receives its mixture and volume. Parenting
    /// under the volume makes the tool follow that volume's transform.
    /// </summary>
    protected virtual void OnToolPositionnedInMixture(GameObject mixingToolObject)
    {
        m_MixingTool.EnableAppliance(true);
        InactivityManager.Instance.StartInactivityObject();
        NotifyObservers(eMixingEvent.MixingToolReady);

	    Volume highestVolume = m_Mixture.GetHighestContentVolumeBetweenLiquidAndMixedPowder();

	    m_MixingTool.ScalableMixture = m_Mixture;
	    m_MixingTool.MixtureVolume = highestVolume;
	    m_MixingTool.transform.parent = highestVolume == null ? m_Mixture.transform : highestVolume.transform;
    }

    /// <summary>
    /// MixingToolRemoved is only broadcast when the tool is not marked as hiding.
    /// </summary>
    protected virtual void OnToolRemovedFromBowl(GameObject toolObject)
    {
        if (!m_MixingTool.MarkedAsHiding)
            NotifyObservers(eMixingEvent.MixingToolRemoved);

        if (m_MixingTool != null)
            m_MixingTool.IsInsideBowl = false;
        
		// Stop random SFX effects
        StopRandomSFX();
    }

    /// <summary>
    /// Tints every explosion sprite with the bowl's average tint so the burst matches the mixture
    /// colour.
    /// </summary>
    protected void OnPlayExplosionAnimation()
    {
        BudgeAnimationCurveSprite[] allSprites = m_ExplosionAnimation.GetComponentsInChildren<BudgeAnimationCurveSprite>();
        Color color = m_Bowl.GetAverageTint();
        for (int i = 0; i < allSprites.Length; i++)
        {
            allSprites[i].color = color;
        }
    }

    protected void Shake()
    {
        Vector3 bowlPos = transform.position;
        // The denominator reduces to ExtraDegreesForExplosion. With completion 360, extra 180 and
        // total 450, the amplitude is 90 / 180 * 20 = 10.
        float xAmplitude = (m_MixingTool.TotalAngle - m_MixingTool.DegreesAmountCompletion) / (m_MixingTool.DegreesAmountCompletion + m_MixingTool.ExtraDegreesForExplosion - m_MixingTool.DegreesAmountCompletion) * SHAKE_AMPLITUDE_MODIFIER;
        // Mathf.Sin takes radians, so the bowl swings about its recorded x position by up to the
        // amplitude.
        bowlPos.x = m_InitialBowlPosition.x + Mathf.Sin(m_MixingTool.TotalAngle * SHAKE_SPEED_MODIFIER) * xAmplitude;
        transform.position = bowlPos;
    }

    /// <summary>
    /// Restores the recorded mixed flags, ratios and powder scale, then Mix(0, 0, 0) clears the
    /// mixed ratio. Special ingredients from the previous step are reset even when there is no
    /// mixture.
    /// </summary>
    protected virtual void ResetMixture()
    {
        if (m_Mixture != null)
        {
            m_IsMixtureReset = true;
            m_Mixture.m_LiquidVolume.IsMixedVolume = m_InitialLiquidMixtureIsMixed;
            m_Mixture.m_PowderVolume.IsMixedVolume = m_InitialPowderMixtureIsMixed;
            m_Mixture.m_MixedPowderVolume.IsMixedVolume = m_InitialMixedPowderMixtureIsMixed;

            m_Mixture.m_LiquidVolume.Ratio = m_InitialLiquidMixtureRatio;
            m_Mixture.m_PowderVolume.Ratio = m_InitialPowderMixtureRatio;
            m_Mixture.m_MixedPowderVolume.Ratio = m_InitialMixedPowerMixtureRatio;
            m_Mixture.m_MixedPowderVolume.m_Volume.transform.localScale = m_InitialMixedPowderLocalScale;

            m_Mixture.Mix(0f, 0f, 0f);
            UpdateFadeAnchorOnTool();
        }

        m_Bowl.BowlContentController.ResetSpecialIngredientsFromPreviousStep();
    }

    /// <summary>
    /// Observers hear Reset before the tool starts back toward the bowl top; its completion
    /// callbacks then lower it into the mixture again. The explosion object is hidden and the flash
    /// is played.
    /// </summary>
    protected virtual void Reset()
    {
        NotifyObservers(eMixingEvent.Reset);
        PositionToolToBowlTop();

        m_MixingTool.Reset();

        m_IsExploding = false;
        if (m_ExplosionAnimation != null)
            m_ExplosionAnimation.gameObject.SetActive(false);

        m_FlashAnimation.Play(null, null);
    }
	
	#region RANDOM_SFX
	
	/// <summary>
	/// Starts one random sound sequence at a time. PlayNextRandomSFX is passed as the callback; it
	/// clears the flag and requests another clip, so the chain continues until StopRandomSFX.
	/// </summary>
	protected virtual void PlayRandomSFX ()
	{	
		if (!m_PlayingRandomSFX && m_RandomSFX != null && m_RandomSFX.Length > 0)
		{
			m_PlayingRandomSFX = true;
			AudioManager.Instance.PlayRandomSFX(m_RandomSFX, PlayNextRandomSFX);
		}
	}
	
	protected virtual void PlayNextRandomSFX ()
	{
		m_PlayingRandomSFX = false;
		PlayRandomSFX();
	}
	
	protected virtual void StopRandomSFX ()
	{
		m_PlayingRandomSFX = false;
		AudioManager.Instance.StopRandomSFX();
	}
	
	#endregion
	
}
