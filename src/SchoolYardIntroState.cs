/*
 * Runs the opening sequence: it shows NorleRia, starts an intro track that hands over to a looping
 * track, and then either plays the bus straight away or first brings the camera down from the sky.
 * The bus comes first when the previous state was DAYNIGHTCYCLE_STATE. The sky path waits 1.5 s,
 * tweens the sky fade, the camera and two cloud layers for 2 s, and starts the bus coroutine at
 * 3.0 s. The bus leads to the clock, whose completion starts the end phase toward
 * ENTERSCHOOL_STATE, and UpdateState times the switch to the looping track.
 */
using System;
using UnityEngine;
using System.Collections;
using TelraTia.Extensions;

public class SchoolYardIntroState : SchoolYardState
{
    #region Constants

    private readonly Vector3 CAMERA_SKY_POSITION = new Vector3(0.0f, 800.0f, 0.0f);

    private const string DEFAULT_MUSIC_PATH = "Audio/Music/";

    private const float FROM_BUS_TO_CLOCK_ANIMATION_TIME = 1.0f;
    private const float TWEEN_FROM_SKY_DURATION = 2.0f;
    private const float WAIT_IN_SKY_DURATION = 1.5f;
    private const float BUS_ACTIVATION_DURATION_PERCENTAGE = 0.75f;
    private const float SKY_CHANGE_DURATION = 1.5f;

    #endregion

    #region Private members

    /// <summary>
    /// Local positions of the two sky layers, saved before they are pushed to the context's preset
    /// positions; MoveCamera tweens the layers back to them. They are only filled on the sky path,
    /// which is also the only path that starts MoveCamera.
    /// </summary>
    private Vector3 m_OriginalFirstLevelPosition = Vector3.zero;
    private Vector3 m_OriginalSecondLevelPosition = Vector3.zero;

    private StoppableCoroutine m_BusCoroutine;
    private StoppableCoroutine m_CameraCoroutine;

    private AudioClip m_LoopAudio;

    /// <summary>
    /// Seconds left of the intro track. UpdateState counts it down and, at zero or below, replaces
    /// the intro with m_LoopAudio as looping music.
    /// </summary>
    private float m_PayoffMusicTimer;
    private bool m_IsPLayingPayoffMusic;


    #endregion

    #region Unity Functions

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Stopping m_BusCoroutine here also covers the bus coroutine that MoveCamera starts at its
        // end.
        if (m_BusCoroutine != null)
        {
            m_BusCoroutine.Stop();
            m_BusCoroutine = null;
        }

        if (m_CameraCoroutine != null)
        {
            m_CameraCoroutine.Stop();
            m_CameraCoroutine = null;
        }
    }

    #endregion

    #region SchoolYardState Functions

    public override void OnBegin()
    {
        base.OnBegin();

        if (null != m_SchoolYardContext)
        {
            m_SchoolYardContext.NorleRia.Show("HKenterSchool");

            PlayMusicThenLoop("SELNEREN_Music_Intro", "Music_MM_Music", 0.0f);
    
            // Deactivate elements
            m_SchoolYardContext.JoeyRatAnimation.gameObject.SetActive(false);

            // An empty or null PreviousStateId counts as not coming from the day-night cycle, so
            // it takes the sky path.
            if (!string.IsNullOrEmpty(m_SchoolYardContext.PreviousStateId) && m_SchoolYardContext.PreviousStateId.Equals(eSchoolYardStateId.DAYNIGHTCYCLE_STATE.ToString()))
            {
                // Start the bus-clock flow
                m_BusCoroutine = this.StartStoppableCoroutine(PlayBus(), true);
            }
            else
            {
                // First of all, backup the current position of each component
                m_OriginalFirstLevelPosition = m_SchoolYardContext.FirstSkyLevel.transform.localPosition;
                m_OriginalSecondLevelPosition = m_SchoolYardContext.SecondSkyLevel.transform.localPosition;

                // Move the clouds to their closest position of the sun
                m_SchoolYardContext.FirstSkyLevel.transform.localPosition = new Vector3(m_SchoolYardContext.FIRST_LEVEL_SKY_POSITION.x, m_SchoolYardContext.FIRST_LEVEL_SKY_POSITION.y, m_OriginalFirstLevelPosition.z);
                // Each layer keeps its own z and takes only x and y from the preset, and the
                // camera below likewise keeps its depth.
                m_SchoolYardContext.SecondSkyLevel.transform.localPosition = new Vector3(m_SchoolYardContext.SECOND_LEVEL_SKY_POSITION.x, m_SchoolYardContext.SECOND_LEVEL_SKY_POSITION.y, m_OriginalSecondLevelPosition.z);

                // Move the camera
                Camera.main.transform.position = new Vector3(CAMERA_SKY_POSITION.x, CAMERA_SKY_POSITION.y, Camera.main.transform.position.z);

                // Start the sky flow
                m_CameraCoroutine = this.StartStoppableCoroutine(MoveCamera(), true);
            }
        }
    }

    public override string GetNextStateId()
    {
        return eSchoolYardStateId.ENTERSCHOOL_STATE.ToString();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // Pause freezes the countdown, so the loop track starts later by however long the game was
        // paused.
        if (PauseManager.Instance.IsPaused)
            return;

        if (m_IsPLayingPayoffMusic)
        {
            m_PayoffMusicTimer -= Time.deltaTime;
            if (m_PayoffMusicTimer <= 0f)
            {
                m_IsPLayingPayoffMusic = false;
                AudioManager.Instance.SetMusicAsLooping(true);
                // Looping is switched back on before the loop clip plays, which undoes the
                // non-looping setting made when the intro started.
                AudioManager.Instance.PlayMusic(m_LoopAudio, false);
            }
        }
    }

    #endregion

    #region Coroutines

    IEnumerator MoveCamera()
    {
        yield return new WaitForSeconds(WAIT_IN_SKY_DURATION);

        // Hide the sky
        Hashtable tweenHash = new Hashtable();

        tweenHash.Add("time", TWEEN_FROM_SKY_DURATION);
        tweenHash.Add("alpha", 0);
        tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);

        iTween.FadeTo(m_SchoolYardContext.SkyRenderer, tweenHash);

        // Move the camera to the middle of the screen
        tweenHash = new Hashtable();

        tweenHash.Add("time", TWEEN_FROM_SKY_DURATION);
        tweenHash.Add("position",new Vector3(0, 0, Camera.main.transform.position.z));
        tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);

        iTween.MoveTo((Camera.main.gameObject), tweenHash);

        // Return the sky elements to origin
        tweenHash = new Hashtable();

        tweenHash.Add("time", TWEEN_FROM_SKY_DURATION);
        tweenHash.Add("position", m_OriginalFirstLevelPosition);
        tweenHash.Add("islocal", true);
        tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);

        iTween.MoveTo((m_SchoolYardContext.FirstSkyLevel), tweenHash);

        tweenHash = new Hashtable();

        tweenHash.Add("time", TWEEN_FROM_SKY_DURATION);
        tweenHash.Add("position", m_OriginalSecondLevelPosition);
        tweenHash.Add("islocal", true);
        tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);

        iTween.MoveTo((m_SchoolYardContext.SecondSkyLevel), tweenHash);

        // SKY_CHANGE_DURATION (1.5 s) is shorter than the 2 s tweens, so PlayBus starts with 0.5 s
        // of tweening left. Its own 1 s wait then puts the bus at about 4.0 s after MoveCamera
        // began.
        yield return new WaitForSeconds(SKY_CHANGE_DURATION);

        m_BusCoroutine = this.StartStoppableCoroutine(PlayBus(), true);
    }

    IEnumerator PlayBus()
    {
        yield return new WaitForSeconds(FROM_BUS_TO_CLOCK_ANIMATION_TIME);

        // Activate the bus if it is not already active
        if (!m_SchoolYardContext.Bus.m_Animation.isPlaying)
        {
            // When the bus is idle, OnBusPassed is hooked one second into its "bus" animation
            // before it plays. If the bus is already playing, the else branch calls OnBusPassed at
            // once instead.
            m_SchoolYardContext.Bus.CurrentAnimationEvent("bus", FROM_BUS_TO_CLOCK_ANIMATION_TIME, OnBusPassed);
            m_SchoolYardContext.Bus.Play();
        }
        else
        {
            OnBusPassed();
        }

    }

    #endregion

    #region Events

    void OnBusPassed(object param = null)
    {
        // The clock's completion callback ends the state. The fade here is what hides the sky on
        // the path that skipped MoveCamera, and it repeats an alpha-0 fade on the sky path.
        if (null != m_SchoolYardContext.Clock)
        {
            m_SchoolYardContext.Clock.Play(OnClockStruckNoon);

            Hashtable tweenHash = new Hashtable();

            tweenHash.Add("time", SKY_CHANGE_DURATION);
            tweenHash.Add("alpha", 0);
            tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);

            iTween.FadeTo(m_SchoolYardContext.SkyRenderer, tweenHash);
        }
    }

    void OnClockStruckNoon(GameObject animatedObject)
    {
        StartEndPhase();
    }

    #endregion

    #region Music

    public void PlayMusicThenLoop(string audioClipPath, string loopAudioClipPath, float loopDelay)
    {
        // Each clip is looked up first under Audio/Music/ and then at the bare path, for example
        // "Audio/Music/Music_MM_Music" before "Music_MM_Music".
        AudioClip audioClip = Resources.Load(DEFAULT_MUSIC_PATH + audioClipPath) as AudioClip;
        m_LoopAudio = Resources.Load(DEFAULT_MUSIC_PATH + loopAudioClipPath) as AudioClip;

        if (audioClip == null)
        {
            audioClip = Resources.Load(audioClipPath) as AudioClip;
        }

        if (m_LoopAudio == null)
        {
            m_LoopAudio = Resources.Load(loopAudioClipPath) as AudioClip;
        }

        PlayMusicThenLoop(audioClip, loopDelay);
    }

    public void PlayMusicThenLoop(AudioClip audioClip, float delay)
    {
        m_IsPLayingPayoffMusic = true;
        // The hand-over time is the clip length plus the delay. With the 0.0 delay from OnBegin
        // and a 60 s intro clip, the loop starts after 60 s of unpaused updates.
        m_PayoffMusicTimer = audioClip.length + delay;
        AudioManager.Instance.SetMusicAsLooping(false);
        AudioManager.Instance.PlayMusic(audioClip);   
    }

    #endregion

}
