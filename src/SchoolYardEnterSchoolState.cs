/*
 * Rings the bell and, one second into its "ring" animation, makes NorleRia play "HKenterSchool",
 * whose completion starts the end phase. At the same time a coroutine waits one second, moves the
 * main camera to a fixed position with iTween, and sets a flag that Update reads to ease the
 * orthographic size toward 270 over one second. The camera's starting size and position are stored
 * in Awake, re-read when the zoom starts, and written back in OnDestroy. OnEnd picks the flow
 * action from the view the flow came from.
 */
using System;
using UnityEngine;
using System.Collections;
using TelraTia.Extensions;

public class SchoolYardEnterSchoolState : SchoolYardState
{
    #region Constants

    private readonly Vector3 CAMERA_ZOOM_POSITION = new Vector3(0.0f, -112.0f, -500.0f);

    private const string GO_TO_CAFETERIA = "GO_TO_MAIN_MENU";
    private const string GO_TO_CAFETERIA_LOADING = "GO_TO_MAIN_MENU_LOADING";
    private const string NATIVE_MOVIE_PLAYER = "NATIVE_MOVIE_PLAYER";
 
    private const float BELL_ANIMATION_EVENT_FIRE_TIME = 1.0f;

    private const float CAMERA_ZOOM_SIZE = 270;
    private const float CAMERA_ZOOM_DURATION = 1.0f;
    private const float CAMERA_ZOOM_BELL_DELAY = 1.0f;

    #endregion

    #region Private members

    [SerializeField] private HKAnimator m_Bell = null;

    private float m_StartingCameraSize;
    private Vector3 m_StartingCameraPosition;

    private StoppableCoroutine m_ZoomCoroutine;

    /// <summary>
    /// Guards EnterSchool so NorleRia's enter animation is started at most once; nothing shown
    /// resets it.
    /// </summary>
    private bool m_IsEntering = false;

    private bool m_IsZooming = false;
    private float m_ZoomT = 0;

    #endregion

    #region Unity Functions

    protected override void Awake()
    {
        base.Awake();

        m_StartingCameraSize = Camera.main.orthographicSize;
        m_StartingCameraPosition = Camera.main.transform.position;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_ZoomCoroutine != null)
        {
            m_ZoomCoroutine.Stop();
            m_ZoomCoroutine = null;
        }

        if (null != Camera.main)
        {
            Camera.main.orthographicSize = m_StartingCameraSize;
            Camera.main.transform.position = m_StartingCameraPosition;
        }
    }

    void Update()
    {
        // While paused, m_ZoomT stops advancing, so the zoom freezes and resumes where it left
        // off.
        if (PauseManager.Instance.IsPaused)
            return;

        if (m_IsZooming)
        {
            m_ZoomT += Time.deltaTime;

            Camera.main.orthographicSize = Mathf.Lerp(m_StartingCameraSize, CAMERA_ZOOM_SIZE, InterpolationAnimation.GetInterpolationRatio(0, CAMERA_ZOOM_DURATION, m_ZoomT, InterpolationAnimation.EaseInOutType.Quad));
            // The flag clears only after a frame in which m_ZoomT has already reached the duration
            // and set the size.
            if (m_ZoomT >= CAMERA_ZOOM_DURATION)
                m_IsZooming = false;
        }
    }

    #endregion

    #region SchoolYardState Functions

    public override void OnBegin()
    {
        // The bell event is registered before the ring plays, and the zoom coroutine runs beside
        // it, so NorleRia's entry and the camera move both start about one second in.
        base.OnBegin();

        // Animate the Bell to make it ring
        m_Bell.CurrentAnimationEvent("ring", BELL_ANIMATION_EVENT_FIRE_TIME, () => EnterSchool());

        // Start the zoom to NorleRia's face
        m_ZoomCoroutine = this.StartStoppableCoroutine(ZoomToNorleRia(), true);      

        // Play the bell ring 
        m_Bell.Play("ring");
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // Go to Cafeteria state
        if (FlowManager.Instance.FromViewKey.Equals(NATIVE_MOVIE_PLAYER))
        {
            // Arriving from the native movie player adds a LAUNCH_ACTIVATED flag to the parameters
            // sent with the action. The other two branches pass the parameters unchanged, and only
            // the loading-screen check picks the _LOADING action.
            m_SchoolYardContext.ViewParameters.Add("LAUNCH_ACTIVATED", true);

            FlowManager.Instance.TriggerAction(GO_TO_CAFETERIA, m_SchoolYardContext.ViewParameters);
        }
        else if (GenericFunctions.ShowLoadingScreen())
        {
            FlowManager.Instance.TriggerAction(GO_TO_CAFETERIA_LOADING, m_SchoolYardContext.ViewParameters);
        }
        else
        {
            FlowManager.Instance.TriggerAction(GO_TO_CAFETERIA, m_SchoolYardContext.ViewParameters);
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();
    }

    #endregion

    #region Coroutines

    private IEnumerator ZoomToNorleRia()
    {
        yield return new WaitForSeconds(CAMERA_ZOOM_BELL_DELAY);

        // Both start values are re-read after the delay. Update then lerps from the size at that
        // moment, and OnDestroy restores these values rather than the ones from Awake.
        m_StartingCameraPosition = Camera.main.transform.position;

        Hashtable tweenHash = new Hashtable();

        tweenHash.Add("time", CAMERA_ZOOM_DURATION);
        tweenHash.Add("position", CAMERA_ZOOM_POSITION);
        tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);

        iTween.MoveTo((Camera.main.gameObject), tweenHash);

        m_StartingCameraSize = Camera.main.orthographicSize;
        m_IsZooming = true;
    }

    #endregion

    #region Events

    void EnterSchool(object param = null)
    {
        if (null != m_SchoolYardContext && !m_IsEntering)
        {           
            m_IsEntering = true;

            m_SchoolYardContext.NorleRia.Play("HKenterSchool", StartEndPhase);
        }
    }
    #endregion

}
