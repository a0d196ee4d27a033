using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generic base of every step screen. It takes the step handed over by the flow ("STEP"), loads the
/// step's items and tray, slides the registered items in, starts the step, and on completion or
/// navigation slides them out and asks the RecipeManager for the next or previous step.
/// The step's XML actions run at START (view loaded), DISPLAY_COMPLETED, END (going next) and
/// DESTROY (closed after going next).
/// Order of the hooks: OnViewLoaded -> LoadSceneSetups, LoadStep, LoadTray, OnStepViewLoaded;
/// StartOpeningSequence -> OnItemDisplayStarted, OnDisplayCompleted -> OnViewOpened (appliance)
/// -> OnStepStarted; OnStepFinish -> OnNextStep -> OnStepChanged; StartClosingSequence ->
/// OnHideCompleted -> OnViewClosed.
/// </summary>
public class RecipeStepView<T> : View where T : RecipeStep
{
    #region Constants
    public const string STEP_PARAMETER_KEY = "STEP";
    public const string STEP_NAVIGATION_KEY = "STEP_NAVIGATION_KEY";
    public const string NEXT_STEP = "NEXT_STEP";
    public const string PREVIOUS_STEP = "PREVIOUS_STEP";
    public const string QUIT_STEP = "QUIT_STEP";

    /// <summary>
    /// Flow action that opens the ApplianceMenu popup; it answers with "CLOSE" and the
    /// SelectedAppliance parameter, which comes back here through OnFocusGain.
    /// </summary>
    public const string APPLIANCE_MENU_ACTION = "GO_TO_APPLIANCE_MENU";

    /// <summary>
    /// Event names CommonRecipeStepListener passes on to the special order UI.
    /// </summary>
    protected const string ADD_ITEM_EVENT_NAME = "ADD_ITEM_EVENT";
    protected const string ADD_ITEM_DENIED_EVENT_NAME = "ADD_ITEM_DENIED_EVENT";
    #endregion

    #region Inspector
    [SerializeField]
    protected UIButton m_NextButton;
    [SerializeField]
    protected ApplianceToolSelectionButton m_ApplianceToolSelectionButton;
    [SerializeField]
    protected StepItemPositionner m_ItemPositionner;
    [SerializeField]
    protected BakingTrayController m_TrayController;
    #endregion

    #region Members
    protected T m_RecipeStep;
    protected eStepState m_StepState;
    protected List<SceneSetup> m_SceneSetups = new List<SceneSetup>();
    protected ApplianceTool m_CurrentApplianceTool;
    /// <summary>
    /// Cleared by views that load their tool later in the step (the cutting steps).
    /// </summary>
    protected bool m_LoadApplianceOnViewOpened = true;
    protected List<string> m_ItemsForTelemetry = new List<string>();

    private Dictionary<string, object> m_LoadParameters;
    private Dictionary<string, object> m_HandledFocusParameters;
    private bool m_IsViewOpened = false;
    private bool m_IsStepStarted = false;
    private bool m_IsWaitingForAppliance = false;
    private bool m_IsStepFinished = false;
    private bool m_IsNextStepPending = false;
    private bool m_IsQuitting = false;
    private bool m_IsHidingItems = false;
    private bool m_IsClosePending = false;
    private bool m_EndRecipeOnClose = false;
    private bool m_IsPromptRunning = false;
    private float m_PromptTimer = 0f;
    private List<RecipeItem> m_RegisteredItems = new List<RecipeItem>();
    private eStateId m_State = eStateId.CLOSED;
    #endregion

    #region Properties
    /// <summary>
    /// The scene setup picked by the step's sceneSetupIndex, null when the view has none at that
    /// index.
    /// </summary>
    protected SceneSetup SceneSetup
    {
        get
        {
            if (m_SceneSetups == null || m_RecipeStep == null)
            {
                return null;
            }
            int index = m_RecipeStep.SceneSetupIndex;
            return (index >= 0 && index < m_SceneSetups.Count) ? m_SceneSetups[index] : null;
        }
    }

    /// <summary>
    /// Where the view stands between its opening and closing sequences.
    /// </summary>
    public eStateId State
    {
        get { return m_State; }
    }

    /// <summary>
    /// True once the view asked to leave the step (next, previous or quit).
    /// </summary>
    protected bool IsLeavingStep
    {
        get
        {
            return m_IsQuitting || m_StepState == eStepState.GOING_TO_NEXT || m_StepState == eStepState.GOING_TO_PREVIOUS;
        }
    }
    #endregion

    #region View life cycle
    protected override void Awake()
    {
        base.Awake();

        if (m_ItemPositionner == null)
        {
            m_ItemPositionner = GetComponent<StepItemPositionner>();
        }
        if (m_ItemPositionner == null)
        {
            m_ItemPositionner = gameObject.AddComponent<StepItemPositionner>();
        }
        m_ItemPositionner.RegisterObserver(this);

        if (m_NextButton != null)
        {
            m_NextButton.RegisterObserver(this);
            m_NextButton.gameObject.SetActive(false);
        }
        if (m_ApplianceToolSelectionButton != null)
        {
            m_ApplianceToolSelectionButton.RegisterObserver(this);
            m_ApplianceToolSelectionButton.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_ItemPositionner != null)
        {
            m_ItemPositionner.UnregisterObserver(this);
        }
        if (m_NextButton != null)
        {
            m_NextButton.UnregisterObserver(this);
        }
        if (m_ApplianceToolSelectionButton != null)
        {
            m_ApplianceToolSelectionButton.UnregisterObserver(this);
        }
    }

    protected virtual void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        // A finished step moves on one frame later, so overrides of OnStepFinish complete first.
        if (m_IsNextStepPending)
        {
            m_IsNextStepPending = false;
            OnNextStep();
        }

        UpdatePrompt();
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        // The flow reopens the same view when two steps in a row use it: the previous step's
        // close is completed before this one starts.
        if (m_IsClosePending)
        {
            OnViewClosed();
        }

        base.OnViewLoaded(parameters);

        m_LoadParameters = parameters;
        m_HandledFocusParameters = null;
        m_RecipeStep = null;
        if (parameters != null && parameters.ContainsKey(STEP_PARAMETER_KEY))
        {
            m_RecipeStep = parameters[STEP_PARAMETER_KEY] as T;
        }
        m_State = eStateId.OPENING;
        m_StepState = eStepState.PLAYING;
        m_IsViewOpened = false;
        m_IsStepStarted = false;
        m_IsWaitingForAppliance = false;
        m_IsStepFinished = false;
        m_IsNextStepPending = false;
        m_IsQuitting = false;
        m_IsHidingItems = false;
        m_EndRecipeOnClose = false;
        m_IsPromptRunning = false;
        m_CurrentApplianceTool = null;
        m_ItemsForTelemetry.Clear();
        m_RegisteredItems.Clear();
        m_ItemPositionner.DestroyAllItems();

        // The step's components must exist before LoadStep and OnStepViewLoaded look them up.
        if (RecipeManager.Instance.GetCurrentRecipeStep() != null)
        {
            RecipeManager.Instance.LoadStepPersistantObject();
        }
        RecipeManager.Instance.OnStepOpening();
        RunStepActions(RecipeAction.eActionTime.START);

        LoadSceneSetups();
        LoadStep();
        LoadTray();
        OnStepViewLoaded(parameters);

        UpdatePausePanel();
        RecipeManager.Instance.RecipeLoaded();
    }

    /// <summary>
    /// Slides the registered items in; the view counts as opened once they are displayed.
    /// </summary>
    protected override void StartOpeningSequence()
    {
        m_State = eStateId.OPENING;
        m_ItemPositionner.DisplayItems();
    }

    protected override void OnViewOpened()
    {
        m_State = eStateId.OPENED;
        base.OnViewOpened();

        if (m_LoadApplianceOnViewOpened && m_RecipeStep != null && m_RecipeStep.Appliances.Count > 0 && m_CurrentApplianceTool == null)
        {
            LoadApplianceMenu();
        }

        // With the appliance menu up, the step starts once an appliance comes back.
        if (!m_IsWaitingForAppliance)
        {
            StartStep();
        }
    }

    /// <summary>
    /// Handles what comes back with the focus: the appliance picked in the appliance menu, or a
    /// navigation request (the pause panel's home and previous buttons).
    /// </summary>
    protected override void OnFocusGain()
    {
        base.OnFocusGain();

        Dictionary<string, object> parameters = m_Parameters;
        // The load parameters carry the navigation that opened this step; they are not a request.
        if (parameters == null || parameters == m_LoadParameters || parameters == m_HandledFocusParameters)
        {
            return;
        }
        m_HandledFocusParameters = parameters;

        if (parameters.ContainsKey(ApplianceMenu.SELECTED_APPLIANCE_KEY))
        {
            OnApplianceSelected(parameters[ApplianceMenu.SELECTED_APPLIANCE_KEY] as string);
        }

        if (parameters.ContainsKey(STEP_NAVIGATION_KEY))
        {
            string navigation = parameters[STEP_NAVIGATION_KEY] as string;
            if (navigation == NEXT_STEP)
            {
                OnNextStep();
            }
            else if (navigation == PREVIOUS_STEP)
            {
                OnPreviousStep();
            }
            else if (navigation == QUIT_STEP)
            {
                OnQuit();
            }
        }
    }

    /// <summary>
    /// Closes the tray and waits for the items still sliding out before the view is closed.
    /// </summary>
    protected override void StartClosingSequence()
    {
        m_State = eStateId.CLOSING;
        PausePrompt();
        HideNextButton();
        HideApplianceSelectionButton();
        if (m_TrayController != null)
        {
            m_TrayController.CloseTray();
        }

        if (m_IsHidingItems)
        {
            m_IsClosePending = true;
        }
        else
        {
            OnViewClosed();
        }
    }

    protected override void OnViewClosed()
    {
        m_IsClosePending = false;
        m_State = eStateId.CLOSED;
        base.OnViewClosed();

        // Components whose last step is this one are no longer needed once it is left forward.
        if (m_StepState == eStepState.GOING_TO_NEXT && m_RecipeStep != null)
        {
            RunStepActions(RecipeAction.eActionTime.DESTROY);
            RecipeManager.Instance.UnloadStepPersistentObjects(m_RecipeStep.StepIndex);
        }
        if (m_EndRecipeOnClose)
        {
            m_EndRecipeOnClose = false;
            RecipeManager.EndRecipe();
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject is StepItemPositionner && args is StepItemPositionner.eEvents)
        {
            switch ((StepItemPositionner.eEvents)args)
            {
            case StepItemPositionner.eEvents.ItemDisplayStarted:
                OnItemDisplayStarted();
                break;
            case StepItemPositionner.eEvents.ItemsDisplayed:
                RunStepActions(RecipeAction.eActionTime.DISPLAY_COMPLETED);
                OnDisplayCompleted();
                if (!m_IsViewOpened)
                {
                    m_IsViewOpened = true;
                    OnViewOpened();
                }
                break;
            case StepItemPositionner.eEvents.ItemsHidden:
                m_IsHidingItems = false;
                OnHideCompleted();
                if (m_IsClosePending)
                {
                    OnViewClosed();
                }
                break;
            }
        }
        else if (m_NextButton != null && m_NextButton.IsFired(subject, args))
        {
            HideNextButton();
            OnStepFinish();
        }
        else if (m_ApplianceToolSelectionButton != null && m_ApplianceToolSelectionButton.IsFired(subject, args))
        {
            SelectNextApplianceToolIfUnlocked(m_CurrentApplianceTool);
        }
    }
    #endregion

    #region Step hooks
    /// <summary>
    /// Finds the scene setups under the view; only the one at the step's sceneSetupIndex stays
    /// enabled.
    /// </summary>
    protected virtual void LoadSceneSetups()
    {
        m_SceneSetups = new List<SceneSetup>(GetComponentsInChildren<SceneSetup>(true));
        SceneSetup selected = SceneSetup;
        foreach (SceneSetup sceneSetup in m_SceneSetups)
        {
            sceneSetup.enabled = (sceneSetup == selected);
        }
    }

    /// <summary>
    /// Do not forget to call this base implementation when overriding.
    /// </summary>
    public virtual void LoadStep()
    {
        HideNextButton();
        HideApplianceSelectionButton();
    }

    /// <summary>
    /// Builds the step's tray from its Tray element (the view's own tray, or a new one under it).
    /// </summary>
    protected virtual void LoadTray()
    {
        if (m_RecipeStep == null || m_RecipeStep.BakingTrayData == null)
        {
            return;
        }
        if (m_TrayController == null)
        {
            m_TrayController = BakingTrayController.CreateTray(m_RecipeStep.BakingTrayData, transform);
        }
        else
        {
            m_TrayController.LoadTray(m_RecipeStep.BakingTrayData);
        }
    }

    protected virtual void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
    }

    protected virtual void OnItemDisplayStarted()
    {
    }

    protected virtual void OnDisplayCompleted()
    {
    }

    /// <summary>
    /// The step is playable: the voice window opens, the intro plays and the prompt timer runs.
    /// </summary>
    protected virtual void OnStepStarted()
    {
        if (m_RecipeStep == null)
        {
            return;
        }
        if (m_RecipeStep.SaveItemsToDisk)
        {
            RecipeManager.Instance.SaveItemsToDisk();
        }
        BakingVOController.Instance.CreateWindow();
        PlayRandomVOs(m_RecipeStep.IntroVOs);
        ResumePrompt();
    }

    protected virtual void OnHideCompleted()
    {
    }

    /// <summary>
    /// The step is done: outro voice, recipe photo, and the next step one frame later.
    /// </summary>
    protected virtual void OnStepFinish()
    {
        if (m_IsStepFinished || IsLeavingStep)
        {
            return;
        }
        m_IsStepFinished = true;

        PausePrompt();
        HideNextButton();
        HideApplianceSelectionButton();
        UpdateSpecialOrderRequests();
        if (!HasCompletedSpecialOrderRequest())
        {
            SendEvent(ADD_ITEM_DENIED_EVENT_NAME, null);
        }

        if (m_RecipeStep != null)
        {
            if (m_RecipeStep.TakeRecipePhoto)
            {
                BakingPhotoManager.Instance.TakeRecipePhoto();
            }
            PlayRandomVOs(m_RecipeStep.OutroVOs);
        }

        m_IsNextStepPending = true;
    }

    protected virtual void OnNextStep()
    {
        if (IsLeavingStep)
        {
            return;
        }
        RunStepActions(RecipeAction.eActionTime.END);
        OnStepChanged();
        m_StepState = eStepState.GOING_TO_NEXT;
        m_EndRecipeOnClose = IsRecipeEndingAfterThisStep();
        RecipeManager.Instance.GoToNextStep();
    }

    protected virtual void OnPreviousStep()
    {
        if (IsLeavingStep)
        {
            return;
        }
        m_StepState = eStepState.GOING_TO_PREVIOUS;
        OnStepChanged();
        RecipeManager.Instance.GoToPreviousStep();
    }

    /// <summary>
    /// The player left the recipe (home button): the recipe ends abandoned.
    /// </summary>
    protected virtual void OnQuit()
    {
        if (IsLeavingStep)
        {
            return;
        }
        m_IsQuitting = true;
        m_IsNextStepPending = false;
        PausePrompt();
        RecipeManager.Instance.OnStepClosing();
        m_EndRecipeOnClose = true;
        RecipeManager.Instance.ExitRecipe(true);
    }

    /// <summary>
    /// Leaving the step: the prompt stops and the items that should go slide out.
    /// </summary>
    protected virtual void OnStepChanged()
    {
        PausePrompt();
        HideNextButton();
        HideApplianceSelectionButton();
        if (m_TrayController != null)
        {
            m_TrayController.CloseTray();
        }
        RecipeManager.Instance.OnStepClosing();

        m_IsHidingItems = true;
        bool goingToNextStep = m_StepState != eStepState.GOING_TO_PREVIOUS;
        KeepItemsOfStepOpenedAfter(goingToNextStep);
        m_ItemPositionner.OnStepChange(goingToNextStep);
    }

    protected virtual void Reset()
    {
        HideNextButton();
    }
    #endregion

    #region Next button
    protected void ShowNextButton()
    {
        if (m_NextButton != null)
        {
            m_NextButton.gameObject.SetActive(true);
        }
    }

    protected void HideNextButton()
    {
        if (m_NextButton != null)
        {
            m_NextButton.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Events and items
    /// <summary>
    /// Runs the step's XML actions of this time on their recipe items: START when the view loads
    /// the step, DISPLAY_COMPLETED once its items are in place, END when it moves on to the next
    /// step, DESTROY when it closes after that (Copy, Reset, UpdateState or Destroy the item).
    /// </summary>
    protected void RunStepActions(RecipeAction.eActionTime actionTime)
    {
        if (m_RecipeStep == null)
        {
            return;
        }
        foreach (RecipeAction action in m_RecipeStep.Actions)
        {
            RecipeItem item = action.ActionTime == actionTime ? RecipeManager.Instance.GetRecipeItem(action.ItemID) : null;
            if (item == null)
            {
                continue;
            }
            switch (action.ActionType)
            {
            case RecipeAction.ACTION_COPY_KEY:
                item.Copy();
                break;
            case RecipeAction.ACTION_RESET_KEY:
                item.Reset();
                break;
            case RecipeAction.ACTION_UPDATE_STATE_KEY:
                item.UpdateState();
                break;
            case RecipeAction.ACTION_DESTROY_KEY:
                RecipeManager.Instance.DestroyItem(item);
                break;
            }
        }
    }

    /// <summary>
    /// Passes the event to the step listeners on this view.
    /// </summary>
    protected void SendEvent(string eventName, object parameter = null)
    {
        foreach (RecipeStepListener listener in GetComponentsInChildren<RecipeStepListener>())
        {
            listener.OnRecipeStepEvent<T>(this, m_RecipeStep, eventName, parameter);
        }
    }

    protected virtual void AddItem(string item, float quantity = 1f)
    {
        if (m_RecipeStep != null)
        {
            if (m_RecipeStep.SaveItems)
            {
                RecipeManager.Instance.AddToSaveItemList(item, m_RecipeStep.StepNickName);
            }
            m_RecipeStep.AddItem(item, quantity);
            m_ItemsForTelemetry.Add(item);
        }
        UpdateSpecialOrderRequests();
        SendEvent(ADD_ITEM_EVENT_NAME, item);
    }

    protected virtual void RemoveItem(string item, float quantity = 1f)
    {
        if (m_RecipeStep != null)
        {
            if (m_RecipeStep.SaveItems)
            {
                RecipeManager.Instance.RemoveFromSaveItemList(item, m_RecipeStep.StepNickName);
            }
            m_RecipeStep.RemoveItem(item, quantity);
            m_ItemsForTelemetry.Remove(item);
        }
        UpdateSpecialOrderRequests();
    }

    protected void ClearAddedItems()
    {
        if (m_RecipeStep != null)
        {
            m_RecipeStep.ClearAddedItems();
        }
        m_ItemsForTelemetry.Clear();
        UpdateSpecialOrderRequests();
    }

    /// <summary>
    /// Gives the item its place in this step and lets the positioner slide it in and out.
    /// </summary>
    protected void RegisterRecipeItem(RecipeItem item, Vector3 position, Vector3 scale, bool displayFromLeftSide = true, bool shouldMove = true)
    {
        if (item == null)
        {
            return;
        }
        item.SetupRecipeItem(position, scale, displayFromLeftSide, true, true, shouldMove);
        m_ItemPositionner.RegisterItem(item);
        if (!m_RegisteredItems.Contains(item))
        {
            m_RegisteredItems.Add(item);
        }
    }

    protected void UnregisterRecipeItem(RecipeItem item)
    {
        m_ItemPositionner.UnregisterItem(item);
        m_RegisteredItems.Remove(item);
    }

    /// <summary>
    /// The items of this view that the step opened next (or back) also uses are not slid out: that
    /// step's view registers them again and slides them to its own places. This view's slide-out
    /// starts a frame after that view's slide-in and would cancel it (the newer tween of an object
    /// wins), leaving that view opening for ever.
    /// </summary>
    private void KeepItemsOfStepOpenedAfter(bool goingToNextStep)
    {
        RecipeStep step = GetStepOpenedAfter(goingToNextStep);
        if (step == null)
        {
            return;
        }
        foreach (RecipeItem item in m_RegisteredItems)
        {
            if (item != null && step.IsUsingComponent(item.ItemID))
            {
                item.SetupRecipeItem(item.DisplayPosition, item.DisplayScale, item.DisplayFromLeftSide,
                    item.ShouldHideOnPrevious && goingToNextStep, item.ShouldHideOnNextStep && !goingToNextStep, item.ShouldMove);
            }
        }
    }
    #endregion

    #region Voice overs
    /// <summary>
    /// Stops the prompt countdown while the player is busy.
    /// </summary>
    protected void PausePrompt()
    {
        m_IsPromptRunning = false;
    }

    /// <summary>
    /// Restarts the countdown of the current prompt voice.
    /// </summary>
    protected void ResumePrompt()
    {
        if (m_RecipeStep == null || m_IsStepFinished || IsLeavingStep)
        {
            return;
        }
        m_IsPromptRunning = true;
        m_PromptTimer = m_RecipeStep.CurrentPromptTime;
    }

    protected void PlayCustomVO(string key)
    {
        if (m_RecipeStep != null && m_RecipeStep.CustomVOs.ContainsKey(key))
        {
            PlayVOs(m_RecipeStep.CustomVOs[key]);
        }
    }

    /// <summary>
    /// The prompt counts down only while no voice plays; at zero the next line of the current
    /// prompt set plays and the count starts again.
    /// </summary>
    private void UpdatePrompt()
    {
        if (!m_IsPromptRunning || m_RecipeStep == null || !m_RecipeStep.PromptVOs.ContainsKey(m_RecipeStep.CurrentPromptKey))
        {
            return;
        }
        if (!BakingVOController.Instance.CanPlayVO)
        {
            m_PromptTimer = m_RecipeStep.CurrentPromptTime;
            return;
        }
        m_PromptTimer -= Time.deltaTime;
        if (m_PromptTimer <= 0f)
        {
            List<BakingVOController.sVOInfo> prompts = m_RecipeStep.PromptVOs[m_RecipeStep.CurrentPromptKey];
            BakingVOController.sVOInfo first = prompts[0];
            BakingVOController.Instance.PlayVO(prompts[first.m_CurrentTimeIndex % prompts.Count]);
            // sVOInfo is a struct: the count is written back into the list.
            first.m_CurrentTimeIndex++;
            prompts[0] = first;
            m_PromptTimer = m_RecipeStep.CurrentPromptTime;
        }
    }

    private void PlayRandomVOs(List<List<BakingVOController.sVOInfo>> voGroups)
    {
        if (voGroups != null && voGroups.Count > 0)
        {
            PlayVOs(voGroups[Random.Range(0, voGroups.Count)]);
        }
    }

    private void PlayVOs(List<BakingVOController.sVOInfo> vos)
    {
        foreach (BakingVOController.sVOInfo vo in vos)
        {
            BakingVOController.Instance.PlayVO(vo);
        }
    }
    #endregion

    #region Appliances
    /// <summary>
    /// Loads the step's appliance: the one picked earlier for this appliance type when the step does
    /// not select, the only one, or the player's pick in the appliance menu.
    /// </summary>
    protected virtual void LoadApplianceMenu()
    {
        if (m_RecipeStep == null || m_RecipeStep.Appliances.Count == 0)
        {
            return;
        }
        List<string> appliances = m_RecipeStep.Appliances;
        string applianceType = m_RecipeStep.ApplianceType;

        if (!m_RecipeStep.SelectAppliance)
        {
            Recipe recipe = RecipeManager.Instance.Recipe;
            if (recipe != null && !string.IsNullOrEmpty(applianceType) && recipe.SelectedAppliances.ContainsKey(applianceType))
            {
                InitAppliance(LoadApplianceTool(recipe.SelectedAppliances[applianceType]));
            }
            else
            {
                InitAppliance(LoadApplianceTool(appliances[0]));
            }
        }
        else if (appliances.Count == 1)
        {
            InitAppliance(LoadApplianceTool(appliances[0]));
        }
        else
        {
            m_IsWaitingForAppliance = true;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(ApplianceMenu.APPLIANCE_LIST_KEY, appliances);
            parameters.Add(ApplianceMenu.APPLIANCE_VO_LIST_KEY, m_RecipeStep.PromoVOs);
            FlowManager.Instance.TriggerAction(APPLIANCE_MENU_ACTION, parameters);
        }
    }

    /// <summary>
    /// Gives the tool of that name: the recipe's persistent one, or a new one owned by this view.
    /// </summary>
    protected ApplianceTool LoadApplianceTool(string applianceName)
    {
        if (string.IsNullOrEmpty(applianceName))
        {
            return null;
        }
        bool isPersistent = RecipeManager.Instance.IsPersistentTool(applianceName);
        ApplianceTool tool = RecipeManager.Instance.GetTool(applianceName);
        if (tool != null && !isPersistent)
        {
            tool.ItemID = applianceName;
            tool.transform.parent = transform;
        }
        return tool;
    }

    protected virtual void InitAppliance(ApplianceTool applianceTool)
    {
        m_CurrentApplianceTool = applianceTool;
        // The appliance menu hides the pause panel while it is up.
        UpdatePausePanel();
    }

    protected virtual void ReplaceAppliance(ApplianceTool applianceTool)
    {
        m_CurrentApplianceTool = applianceTool;
        InitializeApplianceToolSelectionButton(applianceTool);
    }

    /// <summary>
    /// Swaps to the step's next appliance, only when that one is unlocked.
    /// </summary>
    protected virtual void SelectNextApplianceToolIfUnlocked(ApplianceTool appliance)
    {
        if (appliance == null)
        {
            return;
        }
        string nextAppliance = GetNextApplianceName(appliance.ItemID);
        if (string.IsNullOrEmpty(nextAppliance) || nextAppliance == appliance.ItemID || !LockableItem.IsItemUnlocked(nextAppliance))
        {
            return;
        }
        RememberSelectedAppliance(nextAppliance);
        ReplaceAppliance(LoadApplianceTool(nextAppliance));
    }

    /// <summary>
    /// The selection button shows the appliance it switches to.
    /// </summary>
    protected void InitializeApplianceToolSelectionButton(ApplianceTool appliance)
    {
        if (m_ApplianceToolSelectionButton == null || appliance == null)
        {
            return;
        }
        string nextAppliance = GetNextApplianceName(appliance.ItemID);
        if (string.IsNullOrEmpty(nextAppliance))
        {
            HideApplianceSelectionButton();
            return;
        }
        m_ApplianceToolSelectionButton.SetVisual(nextAppliance);
        ShowApplianceSelectionButton();
    }

    protected void ShowApplianceSelectionButton()
    {
        if (m_ApplianceToolSelectionButton != null && m_RecipeStep != null && m_RecipeStep.Appliances.Count > 1)
        {
            m_ApplianceToolSelectionButton.gameObject.SetActive(true);
        }
    }

    protected void HideApplianceSelectionButton()
    {
        if (m_ApplianceToolSelectionButton != null)
        {
            m_ApplianceToolSelectionButton.gameObject.SetActive(false);
        }
    }

    private void OnApplianceSelected(string applianceName)
    {
        if (string.IsNullOrEmpty(applianceName))
        {
            return;
        }
        RememberSelectedAppliance(applianceName);
        ApplianceTool tool = LoadApplianceTool(applianceName);
        if (m_CurrentApplianceTool == null)
        {
            InitAppliance(tool);
        }
        else
        {
            ReplaceAppliance(tool);
        }

        if (m_IsWaitingForAppliance)
        {
            m_IsWaitingForAppliance = false;
            if (m_IsViewOpened)
            {
                StartStep();
            }
        }
    }

    private void RememberSelectedAppliance(string applianceName)
    {
        Recipe recipe = RecipeManager.Instance.Recipe;
        if (recipe == null || m_RecipeStep == null || string.IsNullOrEmpty(m_RecipeStep.ApplianceType))
        {
            return;
        }
        recipe.SelectedAppliances[m_RecipeStep.ApplianceType] = applianceName;
    }

    private string GetNextApplianceName(string applianceName)
    {
        if (m_RecipeStep == null || m_RecipeStep.Appliances.Count < 2)
        {
            return null;
        }
        List<string> appliances = m_RecipeStep.Appliances;
        int index = appliances.IndexOf(applianceName);
        return appliances[(index + 1) % appliances.Count];
    }
    #endregion

    #region Special orders
    /// <summary>
    /// The values the current special order asks of this step's special order type.
    /// </summary>
    protected List<string> GetSpecialOrderRequestValues()
    {
        List<string> values = new List<string>();
        SpecialOrder specialOrder = GetCurrentSpecialOrder();
        if (specialOrder == null || m_RecipeStep == null || string.IsNullOrEmpty(m_RecipeStep.SpecialOrderType))
        {
            return values;
        }
        foreach (SpecialOrderRequest request in specialOrder.Requests)
        {
            if (request.RequestType == m_RecipeStep.SpecialOrderType)
            {
                values.Add(request.RequestValue);
            }
        }
        return values;
    }

    /// <summary>
    /// In the first-time experience only the requested items may be used; otherwise any item may.
    /// </summary>
    protected bool SatisfiesFirstTimeUserExperienceSpecialOrderRequest(string itemId)
    {
        Recipe recipe = RecipeManager.Instance.Recipe;
        if (recipe == null || !recipe.IsFirstTimeUserExperience)
        {
            return true;
        }
        List<string> values = GetSpecialOrderRequestValues();
        return values.Count == 0 || values.Contains(itemId);
    }

    protected void UpdateSpecialOrderRequests()
    {
        SpecialOrder specialOrder = GetCurrentSpecialOrder();
        if (specialOrder != null)
        {
            specialOrder.UpdateRequestAccomplishment();
        }
    }

    /// <summary>
    /// Whether this step did what the special order asks of it; steps with requests override it.
    /// </summary>
    protected virtual bool HasCompletedSpecialOrderRequest()
    {
        return true;
    }

    /// <summary>
    /// The screen's SpecialOrderHint shows the requests of the current order this step can
    /// accomplish, once the requests before them are met.
    /// </summary>
    private void DisplaySpecialOrderHint()
    {
        SpecialOrder specialOrder = GetCurrentSpecialOrder();
        SpecialOrderHint hint = GetComponentInChildren<SpecialOrderHint>();
        if (specialOrder == null || hint == null)
        {
            return;
        }
        List<SpecialOrderRequest> requests = specialOrder.FindRequestsAccomplishable(m_RecipeStep);
        if (requests.Count > 0 && specialOrder.IsPastRequestsAccomplished(requests))
        {
            hint.DisplayHint(specialOrder, requests, null);
        }
    }

    private SpecialOrder GetCurrentSpecialOrder()
    {
        Recipe recipe = RecipeManager.Instance.Recipe;
        return recipe != null ? recipe.CurrentSpecialOrder : null;
    }
    #endregion

    #region Private helpers
    private void StartStep()
    {
        if (m_IsStepStarted)
        {
            return;
        }
        m_IsStepStarted = true;
        OnStepStarted();
        DisplaySpecialOrderHint();
    }

    private void UpdatePausePanel()
    {
        if (m_RecipeStep == null)
        {
            return;
        }
        if (m_RecipeStep.ShowPausePanel())
        {
            if (BakingPausePanelController.Instance.IsHidden())
            {
                BakingPausePanelController.Instance.Show();
            }
        }
        else if (!BakingPausePanelController.Instance.IsHidden())
        {
            BakingPausePanelController.Instance.Hide();
        }
    }

    /// <summary>
    /// The step RecipeManager opens when this one is left forward (the next one whose requirements
    /// are met) or back (the one before, passing over those skipped on previous); null for none.
    /// </summary>
    private RecipeStep GetStepOpenedAfter(bool goingToNextStep)
    {
        Recipe recipe = RecipeManager.Instance.Recipe;
        if (recipe == null || m_RecipeStep == null)
        {
            return null;
        }
        int index = m_RecipeStep.StepIndex + (goingToNextStep ? 1 : -1);
        RecipeStep step = recipe.GetRecipeStep(index);
        while (step != null && (goingToNextStep ? !step.AreRequirementsMet() : step.ShouldSkipStepOnPrevious() && index > 0))
        {
            index += goingToNextStep ? 1 : -1;
            step = recipe.GetRecipeStep(index);
        }
        return step;
    }

    /// <summary>
    /// True when no step after this one will open, so going next exits the recipe.
    /// </summary>
    private bool IsRecipeEndingAfterThisStep()
    {
        if (RecipeManager.Instance.IsLastStep())
        {
            return true;
        }
        Recipe recipe = RecipeManager.Instance.Recipe;
        RecipeStep current = RecipeManager.Instance.GetCurrentRecipeStep();
        if (current == null)
        {
            return true;
        }
        for (int index = current.StepIndex + 1; index < recipe.NbRecipeSteps; index++)
        {
            if (recipe.GetRecipeStep(index).AreRequirementsMet())
            {
                return false;
            }
        }
        return true;
    }
    #endregion
}
