/*
 * Runs the baking step. When an Oven is chosen, it becomes the observed appliance, and the dessert
 * recipe item is loaded into its anchor, scaled to fit its space and handed to it. Oven
 * notifications are then turned into step events and outcomes. A true result advances to the next
 * step; a false result arms a one-second timer in Update that, unless the game is paused, triggers
 * a reset, played through the flash animation when one is set. Reset restores the oven with the
 * same dessert, shows the appliance selection button again and re-arms fail handling.
 */
using UnityEngine;

public class BakeStepView : BakeStepView<BakeRecipeStep>
{

}

/// <summary>
/// Defines the behaviour of the bake step
/// </summary>
public class BakeStepView<T> : RecipeStepView<T> where T : BakeRecipeStep
{
    // Constants
    protected const float WAIT_TIME_BEFORE_SHOWING_RESET_BUTTON = 1f;
    protected const float DESSERT_RESCALING_THRESHOLD = 0.9f;
    protected const string ITEM_TAG = "TargetItem";
    public const string EVENT_OVEN_FAIL = "OVEN_FAIL";
    public const string EVENT_OVEN_HEATING = "OVEN_HEATING";
    public const string EVENT_OVEN_IMMEDIATE_FAIL = "OVEN_IMMEDIATE_FAIL";
    public const string EVENT_OVEN_IMMEDIATE_SUCCESS = "OVEN_IMMEDIATE_SUCCESS";
    public const string EVENT_OVEN_SUCCESS = "OVEN_SUCCESS";
    public const string EVENT_OVEN_TAP = "OVEN_TAP";

    // Properties
    public Oven SelectedOven { get { return m_SelectedAppliance; } }

    // References
    public Oven                 m_SelectedAppliance;
    public BakingFlash          m_FlashAnimation;

    // Data
    protected RecipeItem        m_Dessert;

    // Control data
    protected float             m_ResetTimer;
    /// <summary>
    /// Keeps repeated fail results from restarting the reset timer until Reset clears it.
    /// </summary>
    private bool m_FailEventSent;

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        m_Dessert = null;
        // Unregistered so this view receives no further oven notifications once destroyed.
        if (this.m_SelectedAppliance != null)
        {
            this.m_SelectedAppliance.UnregisterObserver(this);
        }
        m_SelectedAppliance = null;
    }

    /// <summary>
    /// Update
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Check if game Paused
        if (PauseManager.Instance.IsPaused)
            return;

        // Reset Timer
        if (m_ResetTimer > 0f)
        {
            // Counts down only while the game is not paused, since the pause check returns first;
            // reaching zero or below fires the reset once, because the timer then stays
            // non-positive.
            m_ResetTimer -= Time.deltaTime;
            if (m_ResetTimer <= 0f)
            {
                StartReset();
            }
        }
    }

    /// <summary>
    /// Raises the OnNotify event.
    /// </summary>
    /// <param name="subject">Subject.</param>
    /// <param name="args">Arguments.</param>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        if (subject == m_SelectedAppliance)
        {
            // Result 
            if (args is bool)
            {
                // A boolean argument is the oven's final result.
                if ((bool)args)
                {
                    OnSuccess();
                }
                else
                {
                    OnFail();
                }
            }
            // Oven state event.
            else if (args is PushButtonApplianceTool.eState)
            {
                switch ((PushButtonApplianceTool.eState)(int)args)
                {
                case PushButtonApplianceTool.eState.SUCCESS:
                    // Both result states hide the appliance selection button before the matching
                    // event is sent.
                    this.HideApplianceSelectionButton();
                    SendEvent(EVENT_OVEN_SUCCESS, null);
                    break;
                case PushButtonApplianceTool.eState.FAIL:
                    this.HideApplianceSelectionButton();
                    SendEvent(EVENT_OVEN_FAIL, null);
                    break;
                }
            }
            // Oven action event.
            else if (args is PushButtonApplianceTool.eActionEvent)
            {
                switch ((PushButtonApplianceTool.eActionEvent)(int)args)
                {
                case PushButtonApplianceTool.eActionEvent.TAP:
                    // TAP events pass the oven itself as the event data.
                    SendEvent(EVENT_OVEN_TAP, m_SelectedAppliance);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Raises the init appliance event.
    /// </summary>
    /// <param name="appliance">Appliance.</param>
    protected override void InitAppliance(ApplianceTool appliance)
    {
        if (appliance != null && appliance is Oven)
        {
            if (m_Dessert != null)
            {
                // The dessert sits under the previous oven's anchor, so it is moved under this
                // view before that oven is destroyed along with its children.
                m_Dessert.transform.parent = transform;
            }
            if (m_SelectedAppliance != null)
            {
                m_SelectedAppliance.UnregisterObserver(this);
                Destroy(m_SelectedAppliance.gameObject);
            }

            m_SelectedAppliance = appliance as Oven;
            if (m_SelectedAppliance != null)
            {
                m_SelectedAppliance.RegisterObserver(this);
                m_SelectedAppliance.transform.parent = transform;
                // LoadDessert reads the new oven's DessertAnchor and DessertSpace, so it must run
                // after m_SelectedAppliance is assigned; the dessert loads only once and is reused
                // for later ovens.
                if (m_Dessert == null)
                {
                    LoadDessert();
                }
                m_SelectedAppliance.Init(m_Dessert);
                SendEvent(EVENT_OVEN_HEATING, null);
            }
            InitializeApplianceToolSelectionButton(appliance);
        }
        // Non-oven appliances skip the block above but still reach the base call and
        // OnItemDisplayStarted.
        base.InitAppliance(appliance);
        OnItemDisplayStarted();
    }

    /// <summary>
    /// Replaces the appliance.
    /// </summary>
    /// <param name="appliance">Appliance.</param>
    protected override void ReplaceAppliance(ApplianceTool appliance)
    {
        base.ReplaceAppliance(appliance);
        InitAppliance(appliance);
    }

    /// <summary>
    /// Raises the hide completed event.
    /// </summary>
    protected override void OnHideCompleted()
    {
        base.OnHideCompleted ();
        // Detaches the dessert from this view's hierarchy once hiding completes.
        this.m_Dessert.transform.parent = null;
    }

    /// <summary>
    /// Loads the dessert.
    /// </summary>
    protected virtual void LoadDessert()
    {
        string _RecipeItemID = m_RecipeStep.RetrieveComponentIDByTag(ITEM_TAG);
        this.m_Dessert = RecipeManager.Instance.GetRecipeItem(_RecipeItemID);
        if (m_Dessert != null)
        {
            // Touch components on the dessert are turned off, including those on inactive
            // children, so it takes no input while in the oven.
            BakingTouchableObject[] _TouchableObjects = m_Dessert.gameObject.GetComponentsInChildren<BakingTouchableObject>(true);
            foreach (BakingTouchableObject _Touchab in _TouchableObjects)
            {
                _Touchab.IsActive = false;
            }

            m_Dessert.gameObject.SetActive(true);
            // Placed at the anchor with identity local position, rotation and scale, so the
            // rescale below measures it at its base size.
            m_Dessert.transform.parent = m_SelectedAppliance.DessertAnchor;
            m_Dessert.transform.localPosition = Vector3.zero;
            m_Dessert.transform.localEulerAngles = Vector3.zero;
            m_Dessert.transform.localScale = Vector3.one;
            RescaleDessert();
            RegisterRecipeItem(m_Dessert, m_SelectedAppliance.DessertAnchor.position, m_Dessert.transform.localScale, true, false);
        }
    }

    /// <summary>
    /// Rescales the dessert.
    /// </summary>
    protected virtual void RescaleDessert()
    {
        Transform _DessertComponent = this.m_Dessert.transform.Find("DraggingZone");
        if (_DessertComponent != null)
        {
            // Zero means neither axis overflows, and the scale is left alone.
            float _RescaleFactor = 0f;
            if (_DessertComponent.collider.bounds.size.x > (m_SelectedAppliance.DessertSpace.bounds.size.x * DESSERT_RESCALING_THRESHOLD))
            {
                // E.g. a zone 10 wide in a space 8 wide: 8 × 0.9 = 7.2, giving a factor of 0.72.
                _RescaleFactor = (m_SelectedAppliance.DessertSpace.bounds.size.x * DESSERT_RESCALING_THRESHOLD) / _DessertComponent.collider.bounds.size.x;
            }
            if (_DessertComponent.collider.bounds.size.y > (m_SelectedAppliance.DessertSpace.bounds.size.y * DESSERT_RESCALING_THRESHOLD))
            {
                float _Factor = (m_SelectedAppliance.DessertSpace.bounds.size.y * DESSERT_RESCALING_THRESHOLD) / _DessertComponent.collider.bounds.size.y;
                // When both axes overflow, the smaller factor wins so both fit; e.g. a height
                // factor of 0.6 would replace 0.72.
                if ((_Factor < _RescaleFactor) || (_RescaleFactor == 0f))
                {
                    _RescaleFactor = _Factor;
                }
            }
            if (_RescaleFactor != 0f)
            {
                this.m_Dessert.transform.localScale *= _RescaleFactor;
                // Lowers the dessert by the gap between the zone's bottom and the space's bottom,
                // read after the scale change.
                float _YDist = _DessertComponent.collider.bounds.min.y - m_SelectedAppliance.DessertSpace.bounds.min.y;
                this.m_Dessert.transform.localPosition = new Vector3(this.m_Dessert.transform.localPosition.x, this.m_Dessert.transform.localPosition.y - _YDist, this.m_Dessert.transform.localPosition.z);
            }
        }
    }

    /// <summary>
    /// Resets the step.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        if (m_SelectedAppliance != null)
        {
            this.m_SelectedAppliance.Reset();
            // The oven is re-initialized with the dessert kept from LoadDessert instead of loading
            // it again.
            this.m_SelectedAppliance.Init(m_Dessert);
        }
        this.ShowApplianceSelectionButton();
        this.m_FailEventSent = false;
    }

    /// <summary>
    /// Starts the reset.
    /// </summary>
    protected virtual void StartReset()
    {
        if (m_FlashAnimation != null)
        {
            // With a flash animation, Reset runs when the flash finishes.
            m_FlashAnimation.Play(Reset, null);
        }
        else
        {
            Reset();
        }
    }

    /// <summary>
    /// Raises the fail event.
    /// </summary>
    protected virtual void OnFail()
    {
        if (!this.m_FailEventSent)
        {
            // Only the first fail arms the timer; Update calls StartReset once the one second has
            // run out.
            m_ResetTimer = WAIT_TIME_BEFORE_SHOWING_RESET_BUTTON;
            m_FailEventSent = true;
        }
    }

    /// <summary>
    /// Raises the success event.
    /// </summary>
    protected virtual void OnSuccess()
    {
        // A true result from the oven ends the step immediately.
        OnNextStep();
    }
}
