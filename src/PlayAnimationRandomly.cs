/*
 * Plays a sticker's idle animation at random intervals, using an Animation clip, a
 * BudgeAnimatedSprite or a ParticleSystem as chosen by m_AnimationType. Three Timer objects are
 * ticked by hand in Update and freeze while PauseManager or the local IsPaused flag is set.
 * m_Delay schedules the next random play, m_DelayedPlay runs an explicitly delayed play, and
 * m_DelayedSFXPlay runs a delayed sound. Each play starts m_Delay again with a fresh random wait,
 * so playback repeats unless m_DoNotPlayAfterAwake is set or m_PlayRandomIdleAnimation is false.
 */
using UnityEngine;
using TelraTia.Extensions;

public class PlayAnimationRandomly : MonoBehaviour
{

    public enum eAnimationType
    {
        ANIMATION,
        BUDGE_ANIMATED_SPRITE,
        PARTICLE_SYSTEM
    }

    public eAnimationType m_AnimationType = eAnimationType.ANIMATION;

    public Animation m_Animation = null;
    public BudgeAnimatedSprite m_BudgeAnimatedSprite = null;
    public ParticleSystem m_ParticleSystem = null;

    /// <summary>
    /// Clip index passed to BudgeAnimatedSprite.Play, both for the idle play and in StopAnimation.
    /// </summary>
    public int m_IdleClipId = 0;
    public int m_TapClipId = 1;

    /// <summary>
    /// Bounds in seconds for the wait between repeated plays; m_RandomStartOffset bounds the first
    /// wait, which is drawn from 0 up to it.
    /// </summary>
    public float m_MinDelay = 10.0f;
    public float m_MaxDelay = 15.0f;
    public float m_RandomStartOffset = 10.0f;

    public AudioClip m_StickerSFX = null;

    /// <summary>
    /// Filled in Awake only when Awake looks up the Animation itself; whether it is set decides if
    /// Start freezes the clip and if PlayAnimation rewinds a named clip.
    /// </summary>
    protected string m_ClipName = null;

    public bool m_PlayRandomIdleAnimation = true;

    /// <summary>
    /// When set, Update keeps the sprite's GameObject active only while the sprite is playing.
    /// </summary>
    public bool m_SetBudgeAnimatedSpriteInactiveWhenNotPlaying = false;

    [SerializeField]
    private bool m_DoNotPlayAfterAwake = false;

    [SerializeField]
    private bool m_PlayDelayedOnAwake = false;

    [SerializeField]
    private float m_PlayDelayedOnAwakeTime = 1.0f;

    private Timer m_Delay = null;
    private Timer m_DelayedPlay = null;
    private Timer m_DelayedSFXPlay = null;
    private bool m_IsPaused = false;

    private bool m_IsAnimating = false;

    public bool IsPaused
    {
        get
        {
            return m_IsPaused;
        }

        set
        {
            m_IsPaused = value;
        }
    }

    public void Awake()
    {
        m_Delay = new Timer();
        // Both timers end in PlayAnimationDelayed, which plays at once and reschedules m_Delay.
        m_Delay.m_OnDone += PlayAnimationDelayed;

        m_DelayedPlay = new Timer();
        m_DelayedPlay.m_OnDone += PlayAnimationDelayed;

        // This delayed play comes on top of the random first play scheduled below, unless
        // m_DoNotPlayAfterAwake is set.
        if (m_PlayDelayedOnAwake)
        {
            m_DelayedPlay.Start(m_PlayDelayedOnAwakeTime);
        }

        m_DelayedSFXPlay = new Timer();
        m_DelayedSFXPlay.m_OnDone += () => PlaySound();

        // The chain looks up only the component that matches m_AnimationType and is not yet
        // assigned; components of the other kinds are never searched for.
        if (m_Animation == null && m_AnimationType.Equals(eAnimationType.ANIMATION))
        {
            m_Animation = GetComponentInChildren<Animation>();
            if (null != m_Animation)
            {
                m_ClipName = m_Animation.clip.name;
            }
        }
        else if (m_BudgeAnimatedSprite == null && m_AnimationType.Equals(eAnimationType.BUDGE_ANIMATED_SPRITE))
        {
            m_BudgeAnimatedSprite = GetComponentInChildren<BudgeAnimatedSprite>();
        }
        else if (m_ParticleSystem == null && m_AnimationType.Equals(eAnimationType.PARTICLE_SYSTEM))
        {
            m_ParticleSystem = GetComponentInChildren<ParticleSystem>();
        }

        if (null != m_Animation || null != m_BudgeAnimatedSprite || null != m_ParticleSystem)
        {
            if (!m_DoNotPlayAfterAwake)
            {
                // The first random play falls anywhere from 0 to m_RandomStartOffset seconds after
                // Awake, 0 to 10 by default.
                this.StartTimer(0f, m_RandomStartOffset);
            }
        }
    }

    public virtual void Start()
    {
        // Start paused ?            
        if (m_Animation != null && !string.IsNullOrEmpty(m_ClipName))
        {
            // Playing at speed 0 and time 0 holds the clip on its first frame; PlayAnimation later
            // rewinds it and sets speed 1 to run it.
            m_Animation.Play(m_ClipName);
            m_Animation[m_ClipName].time = 0;
            m_Animation[m_ClipName].speed = 0;
        }
    }

    public void Update()
    {
        // While paused, no timer advances, so pending waits resume where they stopped rather than
        // running out.
        if ((PauseManager.Instance.IsPaused || m_IsPaused))
        {
            return;
        }

        if (m_PlayRandomIdleAnimation && m_Delay != null)
        {
            m_Delay.Update();
        }

        if (m_DelayedPlay != null)
        {
            m_DelayedPlay.Update();
        }

        if (m_DelayedSFXPlay != null)
        {
            m_DelayedSFXPlay.Update();
        }

        if (m_SetBudgeAnimatedSpriteInactiveWhenNotPlaying && m_BudgeAnimatedSprite != null && m_AnimationType.Equals(eAnimationType.BUDGE_ANIMATED_SPRITE))
        {
            // Reacts to changes in IsPlaying: hides the sprite object when playback ends and shows
            // it again when playback starts.
            if (m_IsAnimating && !m_BudgeAnimatedSprite.IsPlaying)
            {
                m_IsAnimating = false;
                m_BudgeAnimatedSprite.gameObject.SetActive(false);
            }
            else if (!m_IsAnimating && m_BudgeAnimatedSprite.IsPlaying)
            {
                m_IsAnimating = true;
                m_BudgeAnimatedSprite.gameObject.SetActive(true);
            }
        }
    }

    public void OnDestroy()
    {
        // Update checks m_Delay for null, so no random replay is scheduled from here on.
        m_Delay = null;
    }

    public virtual void PlayAnimation(float delayedPlayTime = 0f)
    {
        if (m_Animation != null || m_BudgeAnimatedSprite != null || m_ParticleSystem != null)
        {
            if (string.IsNullOrEmpty(m_ClipName))
            {
                if (m_AnimationType.Equals(eAnimationType.ANIMATION))
                {
                    // A positive delay only arms m_DelayedPlay; the play itself happens later
                    // through PlayAnimationDelayed with a delay of 0.
                    if (delayedPlayTime > 0f)
                    {
                        m_DelayedPlay.Start(delayedPlayTime);
                    }
                    else
                    {
                        m_Animation.Play();
                    }
                }
                else if (m_AnimationType.Equals(eAnimationType.BUDGE_ANIMATED_SPRITE))
                {
                    if (delayedPlayTime > 0f)
                    {
                        m_DelayedPlay.Start(delayedPlayTime);
                    }
                    else
                    {
                        m_BudgeAnimatedSprite.Play(m_IdleClipId, false);
                    }
                }
            }
            else if (m_AnimationType.Equals(eAnimationType.ANIMATION))
            {
                if (delayedPlayTime > 0f)
                {
                    m_DelayedPlay.Start(delayedPlayTime);
                }
                else
                {
                    // Resets time and speed so a clip frozen by Start, or left partway, plays from
                    // its first frame at normal speed.
                    m_Animation[m_ClipName].time = 0;
                    m_Animation[m_ClipName].speed = 1f;
                    m_Animation.Play(m_ClipName);
                }
            }

            // Checked apart from the clip-name branches, so a particle system plays whether or not
            // m_ClipName is set.
            if (m_AnimationType.Equals(eAnimationType.PARTICLE_SYSTEM))
            {
                if (delayedPlayTime > 0f)
                {
                    m_DelayedPlay.Start(delayedPlayTime);
                }
                else
                {
                    m_ParticleSystem.Play();
                }
            }

            // Runs on every call, delayed or not, and starts m_Delay with a new wait drawn from
            // m_MinDelay to m_MaxDelay, 10 to 15 seconds by default.
            if (!m_DoNotPlayAfterAwake)
            {
                this.StartTimer(m_MinDelay, m_MaxDelay);
            }
        }
    }

    public virtual void StopAnimation()
    {
        if (m_Animation != null || m_BudgeAnimatedSprite != null || m_ParticleSystem != null)
        {
            if (m_AnimationType.Equals(eAnimationType.ANIMATION))
            {
                // The clip is sampled at time 0 before stopping, so the sticker goes back to its
                // first frame and does not freeze in mid-pose. Without a clip name (an Animation set
                // in the inspector) PlayAnimation plays the default clip, so that one is stopped.
                string clipName = string.IsNullOrEmpty(m_ClipName) ? m_Animation.clip.name : m_ClipName;
                m_Animation.animation[clipName].time = 0;
                m_Animation.animation.Sample();
                m_Animation.animation.Stop(clipName);
            }
            else if (m_AnimationType.Equals(eAnimationType.BUDGE_ANIMATED_SPRITE))
            {
                // The sprite is not stopped; the idle clip is played again instead.
                m_BudgeAnimatedSprite.Play(m_IdleClipId, false);
            }
            else if (m_AnimationType.Equals(eAnimationType.PARTICLE_SYSTEM))
            {
                m_ParticleSystem.Stop();
            }
        }
    }

    public void PlaySound(float delayedPlayTime = 0f)
    {
        if (delayedPlayTime > 0f)
        {
            // The delayed path goes through m_DelayedSFXPlay, whose callback calls PlaySound with
            // no argument, so the sound then plays at once.
            m_DelayedSFXPlay.Start(delayedPlayTime);
        }
        else
        {
            AudioManager.Instance.PlaySFX(m_StickerSFX);
        }
    }

    private void PlayAnimationDelayed()
    {
        this.PlayAnimation(0f);
    }

    private void StartTimer(float minDelay, float maxDelay)
    {
        // Float Random.Range includes both ends; with 10 and 15, a draw such as 12.4 starts
        // m_Delay for 12.4 s.
        float delay = UnityEngine.Random.Range(minDelay, maxDelay);
        m_Delay.Start(delay);
    }
}
