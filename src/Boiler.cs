/*
 * Push-button appliance that boils a dish while the button is held. Start sets the base's OK and
 * fail gauge thresholds to 0.6 and 0.8 and derives the fill and drain rates from configuration.
 * While the button is held in the NORMAL state, each bubbling animation starts looping after its
 * own random delay, and releasing the button lets them finish once. A fail animation's boiling
 * clip is frozen and scrubbed by hand so its normalized time follows the gauge upward. A set of
 * mouth objects fades in when the gauge rises and out when it falls, and a hint plays whenever the
 * button is not held.
 */
using System.Collections.Generic;
using UnityEngine;


public class Boiler : PushButtonApplianceTool {
    private const float BOILING_ANIMATION_FADE_TIME = 0.5f;
    private const float MAXIMUM_ANIMATION_START_DELAY = 2.0f;
    private const float MINIMUM_ANIMATION_START_DELAY = 0.0f;
    private const string BOILING_ANIMATION_CLIP = "BoilingEvolution";
    private const string FAIL_ANIMATION_CLIP = "SoupFail";

    /// <summary>
    /// Handed to the base as the fail-state start threshold, while SUCCESS_METER_START becomes the
    /// OK-state start threshold.
    /// </summary>
    protected const float SUCCESS_METER_END = 0.8f;
    protected const float SUCCESS_METER_START = 0.6f;

    [SerializeField]
    private Animation[] m_BoilingAnimation;

    [SerializeField]
    private GameObject[] m_AnimationToFade;
    
    [SerializeField]
    private HintAnimation m_Hint;

    /// <summary>
    /// Pending start delays, one per bubbling animation that has not started yet; an entry is
    /// removed the frame its delay runs out.
    /// </summary>
    private Dictionary<Animation, float> m_AnimationDelay = new Dictionary<Animation, float>();
    /// <summary>
    /// Starts true, meaning the mouth objects are treated as hidden; it changes only when an iTween
    /// fade completes, not when a fade begins.
    /// </summary>
    private bool m_AnimationFaded = true;

    //--------------------------------------------------------------------------
    // OVERRIDE INHERITED CLASS METHODS
    //--------------------------------------------------------------------------
    protected override void Start() {
        base.Start();
        
        if (m_FailAnimation != null) {
            FadeBoilingAnimation();
        }

        PlayHint();
    }

    protected override void Update() {
        base.Update();
        
        if (PauseManager.Instance.IsPaused) {
            return;
        }
        
        // CompareTo of 0 means the state equals NORMAL, so bubbling starts only in that state with
        // the button held; any other state or a release ends it.
        if (m_CurrentState.CompareTo(eState.NORMAL) == 0 && m_IsButtonDown) {
            StartBoilingAnimation();
        } else {
            EndBoilingAnimation();
        }

        // Example: a delay of 1.3 counts down by Time.deltaTime each frame, so at 60 fps after
        // about 78 frames the animation is activated, played and removed from pending.
        if (m_AnimationDelay.Count > 0) {
            foreach (Animation animation in m_BoilingAnimation) {
                if (m_AnimationDelay.ContainsKey(animation)) {
                    m_AnimationDelay[animation] -= Time.deltaTime;

                    if (m_AnimationDelay[animation] <= 0) {
                        animation.gameObject.SetActive(true);
                        animation.Play();
                        m_AnimationDelay.Remove(animation);
                    }
                }
            }
        }
        // Every frame spent in the FAIL state calls End(false).
        switch (m_CurrentState) {
            case eState.FAIL:
                End(false);
                break;
            default:
                break;
        }
    }
    
    public override void Init(RecipeItem dessert) {
        base.Init(dessert);
        
        if (m_FailAnimation != null) {
            // Playing the clip and then setting its speed to 0 freezes it, so IncreaseCompletion
            // can move it frame by frame through normalizedTime.
            m_FailAnimation.Play(BOILING_ANIMATION_CLIP);
            m_FailAnimation[BOILING_ANIMATION_CLIP].speed = 0.0f;
        }        
    }
    
    protected override void InitializeApplianceParameters() {
        m_OkStateStartThreshold = SUCCESS_METER_START;
        m_FailStateStartThreshold = SUCCESS_METER_END;
        
        m_CompletionRatioIncrementStep = ConfigurationManager.Instance.GetFloatValue("BoilerGaugeRatePerSecond", m_CompletionRatioIncrementStep);
        // The drain rate is twice the fill rate, so with a configured 0.1 per second the gauge
        // falls at 0.2 per second; the current value is the fallback when the key is missing.
        m_CompletionRatioDecrementStep = m_CompletionRatioIncrementStep * 2.0f;
    }
    
    public override void Reset() {
        base.Reset();
        
        if (m_FailAnimation != null) {
            m_FailAnimation.gameObject.SetActive (true);
        }
        
        if (m_FailAnimation != null) {
            // Stopping clears the frozen boiling clip, so Init must run again to freeze it;
            // BoilingStepView.Reset calls Reset and then Init.
            m_FailAnimation.Stop ();
        }

        PlayHint();
        UpdateMeter ();
    }
    
    protected override void PlayFailAnimation () {
        if (m_FailAnimation != null) {
            m_FailAnimation.Play (FAIL_ANIMATION_CLIP);
        }
    }

    protected override void IncreaseCompletion() {
        base.IncreaseCompletion();
        
        // The clip only follows the gauge forward: when the ratio is above the clip's position it
        // jumps there, and the first rise while the mouths are hidden fades them in.
        if (m_FailAnimation != null && m_FailAnimation[BOILING_ANIMATION_CLIP].normalizedTime <= m_CompletionRatio) {
            if (m_AnimationFaded) {
                FadeBoilingAnimation(false);
            }
                m_FailAnimation[BOILING_ANIMATION_CLIP].normalizedTime = m_CompletionRatio;            
        }
    }
    
    protected override void DecreaseCompletion() {
        base.DecreaseCompletion();
        
        // Any drop in the gauge fades the mouths out if they are visible.
        if (m_FailAnimation != null && !m_AnimationFaded) {
            FadeBoilingAnimation();
        }
    }
    
    protected override void OnButtonDown() {
        base.OnButtonDown();
        StopHint();
    }
    
    protected override void OnButtonReleased() {
        base.OnButtonReleased();

        if (m_CurrentState != eState.SUCCESS) {
            PlayHint();
        }    
    }
    
    private void FadeBoilingAnimation(bool fadeOut = true) {
        float newAlpha = 0.0f;
        if(!fadeOut) {
            newAlpha = 1.0f;
        }
        
        foreach (GameObject boilingMouth in m_AnimationToFade) {
            // Each fade calls FadeComplete on this object with the target alpha, which is how
            // m_AnimationFaded learns the result.
            iTween.FadeTo(boilingMouth, iTween.Hash("alpha", newAlpha, "time", BOILING_ANIMATION_FADE_TIME, "oncompletetarget", gameObject, "oncomplete", "FadeComplete", "oncompleteparams", newAlpha));
        }
    }
    
    private void FadeComplete(object newAlpha) {
        float alpha = System.Convert.ToSingle(newAlpha);
        
        // Only a full fade-in marks the mouths visible; any other target alpha marks them hidden.
        if (alpha == 1.0f) {
            m_AnimationFaded = false;
        } else {
            m_AnimationFaded = true;
        } 
    }
    
    private void StartBoilingAnimation() {
        foreach (Animation animation in m_BoilingAnimation) {            
            // Only animations without a pending delay get one, so holding the button does not pick
            // new delays each frame; the float Random.Range gives a value from 0 to 2 seconds.
            if (!m_AnimationDelay.ContainsKey(animation)) {
                animation.animation.wrapMode = WrapMode.Loop;
                m_AnimationDelay.Add(animation, Random.Range(MINIMUM_ANIMATION_START_DELAY, MAXIMUM_ANIMATION_START_DELAY));
            }
        }
    }
    
    private void EndBoilingAnimation() {
        foreach (Animation animation in m_BoilingAnimation) {            
            // Switching to Once lets a playing loop finish its cycle instead of stopping at once,
            // and clearing the delays cancels any animation that has not started.
            animation.animation.wrapMode = WrapMode.Once;
            m_AnimationDelay.Clear();
        }
    }

    private void PlayHint() {
        m_Hint.StartAnimation();
    }

    private void StopHint() {
        m_Hint.StopAnimation();
    }
}
