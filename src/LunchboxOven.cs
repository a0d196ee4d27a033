using UnityEngine;
using System.Collections;

/// <summary>
/// Field Test. Class that specifies the oven cooking and cloning part of Lunchbox's oven.
/// It behaves as a normal oven but with a different concept of quality, the control of the timing cooking the
/// muffin and the cloning of muffins to obtain a cluster.
/// </summary>
public class LunchboxOven : Oven
{
    private const string APPLIANCE_PARAMETERS_KEY = "Oven";
    private const string OVEN_INSIDE_ANIMATION_NAME = "CupCakeRising";
    [SerializeField] private GameObject m_MuffinObjects;
    [SerializeField] private HintAnimation m_Hint;
    [SerializeField] private SmokeCreator m_Smoke;

    private Animation[] m_Animations;
    private Hashtable m_ApplianceParameters;

    private float m_TopRatio = 0f;

    private Color m_InitialTint;

    /// <summary>
    /// Runs for one second once the fail state begins, darkening the muffins over that span before
    /// the oven is set to FAIL.
    /// </summary>
    private Timer m_BlackenMuffinTimer = new Timer(1f);
    /// <summary>
    /// Fires after 15 seconds without the button being pressed; its done handler restarts it and
    /// the hint, so the hint repeats while the player stays idle.
    /// </summary>
    private Timer m_InactivityTimer = new Timer(15f);

    #region monobehaviour callbacks
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes after stopping so a destroyed oven no longer reacts to the inactivity
        // timer.
        StopInactivity();

        if (m_InactivityTimer != null)
            m_InactivityTimer.m_OnDone -= StartInactivity;
    }

    protected override void Update()
    {
        // Timers are ticked before the base oven update so colour and hint changes apply within
        // the same frame as the state checks.
        if (m_BlackenMuffinTimer != null)
            m_BlackenMuffinTimer.Update();

        if (m_InactivityTimer != null)
            m_InactivityTimer.Update();

        base.Update();
    }
    #endregion

    public override void Reset()
    {
        ResetMuffinColor();

        // Clears the fail visuals and the rising progress before the base reset, so a reused oven
        // starts with pale muffins and no smoke.
        m_Smoke.Stop();
        m_BlackenMuffinTimer.Stop();
        m_TopRatio = 0f;
        ResetAnimation();

        base.Reset();
    }

    public override void Init(RecipeItem dessert)
    {
        Bowl muffin = dessert.GetComponent<Bowl>();

        // The muffin's average tint is the full-brightness colour that blackening scales down from
        // and that reset restores.
        m_InitialTint = muffin.GetAverageTint();;

        // Subscribed on every Init and removed only in OnDestroy, so calling Init twice makes
        // StartInactivity run twice per timeout.
        m_InactivityTimer.m_OnDone += StartInactivity;

        ResetMuffinColor();

        StartInactivity();

        base.Init(dessert);
    }

    /// <summary>
    /// Gets the value based on the key. Keeps the data in memory so it doesn't need to go disk every time.
    /// </summary>
    /// <returns> value from key </returns>
    /// <param name="key"> Value from the key </param>
    protected float GetApplianceParameterFloat(string key)
    {
        // Loaded lazily on first use and cached for the lifetime of this oven.
        if (m_ApplianceParameters == null)
        {
            m_ApplianceParameters = GenericFunctions.LoadValues(APPLIANCE_PARAMETERS_KEY);
        }

        object obj = m_ApplianceParameters[key];

        // Throws if the key is missing or the stored value cannot convert to a float.
        float val = System.Convert.ToSingle(obj);

        return val;
    }

    #region Oven overrides

    protected override void InitializeApplianceParameters()
    {
        base.InitializeApplianceParameters();

        m_CompletionRatioIncrementStep = GetApplianceParameterFloat("BasicRatePerSecond");
        // The oven loses completion twice as fast as it gains it; with a rate of 0.1 per second,
        // it drops 0.2 per second.
        m_CompletionRatioDecrementStep = m_CompletionRatioIncrementStep * 2f;
        m_OkStateStartThreshold = GetApplianceParameterFloat("OkStart");
        m_FailStateStartThreshold = GetApplianceParameterFloat("FailStart");
    }

    protected override void InitializeInteriorAnimation()
    {
        m_Animations = m_MuffinObjects.GetComponentsInChildren<Animation>(true);
        for (int i = 0; i < m_Animations.Length; ++i)
        {
            // Each clip is started and frozen at speed 0, so its time acts as a progress slider
            // driven by the completion ratio.
            m_Animations[i].gameObject.SetActive(true);
            m_Animations[i].Play(OVEN_INSIDE_ANIMATION_NAME);
            m_Animations[i][OVEN_INSIDE_ANIMATION_NAME].speed = 0.0f;
        }
    }

    protected override void UpdateInteriorAnimation()
    {
        // Scaled so the rise animation reaches its end when completion reaches the OK threshold;
        // with OK at 0.8 and completion 0.4, the clip sits at half its length.
        float ratio = m_CompletionRatio / m_OkStateStartThreshold;
        // Only the highest ratio reached is shown, so muffins never sink again when completion
        // falls.
        if (ratio > m_TopRatio)
        {
            for (int i = 0; i < m_Animations.Length; ++i)
            {
                m_TopRatio = ratio;
                m_Animations[i][OVEN_INSIDE_ANIMATION_NAME].time = m_Animations[i][OVEN_INSIDE_ANIMATION_NAME].length * m_TopRatio;
            }
        }
    }

    protected override void PlayFailAnimation()
    {
        base.PlayFailAnimation();
        CreateBlackMuffin();
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        m_Smoke.Play();
        StopInactivity();
    }

    protected override void OnButtonReleased()
    {
        base.OnButtonReleased();
        StartInactivity();
    }

    protected override void SuccessStateBehaviour()
    {
        StopInactivity();
        base.SuccessStateBehaviour();
    }

    protected override void FailStateBehaviour()
    {
        // Blackening starts before the base fail behaviour so the darkening timer is already
        // running when the state changes.
        CreateBlackMuffin();
        base.FailStateBehaviour();
    }

    #endregion

    /// <summary>
    /// Invoked approximately every 15 seconds. First time the ovens is ready, if not used before 15s,
    /// the song finishes, or it is a hint.
    /// </summary>
    private void PlayInactivityVo()
    {
        StartInactivity();
    }

    #region inactivity play

    private void StartInactivity()
    {
        m_InactivityTimer.Start();
        m_Hint.StartAnimation();
    }

    private void StopInactivity()
    {
        m_InactivityTimer.Stop();
        m_Hint.StopAnimation();
    }

    #endregion

    private void ResetAnimation()
    {
        for (int i = 0; i < m_Animations.Length; ++i)
        {
            // Called after m_TopRatio is zeroed in Reset, so this rewinds every clip to its start.
            m_Animations[i][OVEN_INSIDE_ANIMATION_NAME].time = m_Animations[i][OVEN_INSIDE_ANIMATION_NAME].length * m_TopRatio;
        }
    }

    #region blacked muffin

    private void CreateBlackMuffin()
    {
        // Inactivity behaves differently in the fail state, so we don't need it anymore.
        StopInactivity();

        // Callbacks are assigned with = rather than +=, so repeated fail entries replace the
        // handlers instead of stacking them.
        m_BlackenMuffinTimer.m_OnUpdate = UpdateMuffinColor;
        m_BlackenMuffinTimer.m_OnDone = OnEndBlackenMuffinTimer;
        m_BlackenMuffinTimer.Start();
    }

    private void ResetMuffinColor()
    {
        foreach (Transform singlemMuffin in m_MuffinObjects.transform)
        {
            Renderer renderer = singlemMuffin.gameObject.GetComponentInChildren<Renderer>();
            if (renderer != null && renderer.material.HasProperty("_BaseColor"))
                renderer.material.SetColor("_BaseColor", m_InitialTint);
        }

        // Restarting the idle hint here means each reset brings the hint back.
        StartInactivity();
    }

    private void UpdateMuffinColor()
    {
        foreach (Transform singlemMuffin in m_MuffinObjects.transform)
        {
            Renderer renderer = singlemMuffin.gameObject.GetComponentInChildren<Renderer>();
            if (renderer != null && renderer.material.HasProperty("_BaseColor"))
                renderer.material.SetColor("_BaseColor", m_InitialTint * (1 - m_BlackenMuffinTimer.Ratio));
        }
    }

    private void OnEndBlackenMuffinTimer()
    {
        // The FAIL state is set only when the one-second darkening has finished.
        SetState(PushButtonApplianceTool.eState.FAIL);
    }

    #endregion
}
