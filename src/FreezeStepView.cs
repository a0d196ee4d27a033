/*
 * Runs the freezer step. On load, it finds the recipe item tagged TargetItem and hides it. When a
 * Freezer appliance is set, the item is mounted in the freezer's dessert anchor, fitted to its
 * dessert space and passed to Init. The view observes the freezer: a true result advances the
 * step, while a false one starts a one-second timer that leads to a reset. Freezer state and tap
 * notifications are relayed as step events. Reset restores and re-initializes the freezer and
 * shows the appliance selection button again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TelraTia.Extensions;


/**
 * Step with freeze appliance
 */
public class FreezeStepView : FreezeStepView<FreezeRecipeStep> {}

/**
 * Step with freeze appliance
 */
public class FreezeStepView<T> : RecipeStepView<T> where T : FreezeRecipeStep
{
    public const string EVENT_FREEZER_FAIL              = "FREEZER_FAIL";
    public const string EVENT_FREEZER_FREEZING          = "FREEZER_FREEZING";
    public const string EVENT_FREEZER_SUCCESS           = "FREEZER_SUCCESS";

    public const string EVENT_FREEZER_TAP               = "FREEZER_TAP";
    
    public const string PROMPT_FREEZER                  = "PROMPT_FREEZER";
    public const string PROMPT_FREEZER_BASIC            = PROMPT_FREEZER + "_BASIC";
    public const string PROMPT_FREEZER_ENHANCED         = PROMPT_FREEZER + "_ENHANCED";

    /// <summary>
    /// Fraction of the dessert space that the dessert may fill before it is scaled down.
    /// </summary>
    protected const float DESSERT_RESCALING_THRESHOLD   = 0.9f;
    /// <summary>
    /// Seconds between a failure and the reset.
    /// </summary>
    protected const float WAIT_TIME_BEFORE_SHOWING_RESET_BUTTON = 1.0f;
    protected const string DEFAULT_TARGET_TAG           = "TargetItem";
    
    public Freezer m_SelectedAppliance;

    public BakingFlash m_FlashAnimation;    

    protected RecipeItem m_FreezingItem;

    /// <summary>
    /// Counted down in Update; a positive value means a reset is pending.
    /// </summary>
    protected float m_ResetTimer;

    /// <summary>
    /// Keeps repeated failure notifications from restarting the timer until Reset clears it.
    /// </summary>
    private bool m_FailEventSent;

    public Freezer SelectedFreezer
    {
        get
        {
            return m_SelectedAppliance;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_FreezingItem = null;
        if (m_SelectedAppliance != null)
        {
            m_SelectedAppliance.UnregisterObserver(this);
        }
        m_SelectedAppliance = null;
    }

    protected override void Update()
    {
        base.Update();

        // While the game is paused, the reset countdown does not advance.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }
        
        // Worked example: OnFail sets 1.0, and roughly one unpaused second later the timer reaches
        // <= 0. StartReset then runs once, because the timer is no longer above zero.
        if (m_ResetTimer > 0)
        {
            m_ResetTimer -= Time.deltaTime;
            if (m_ResetTimer <= 0)
            {
                StartReset();
            }
        }
    }

    #region IObserver implementation
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        if (subject == m_SelectedAppliance)
        {
            // A bool carries the freezing result itself.
            if (args is bool)
            {
                if ((bool)args)
                {
                    OnSuccess();
                }
                else
                {
                    OnFail();
                }
            }
            else if (args is PushButtonApplianceTool.eState)
            {
                // State changes only hide the selection button and emit events; the step's outcome
                // comes from the bool notification.
                switch ((PushButtonApplianceTool.eState)args)
                {
                    case PushButtonApplianceTool.eState.SUCCESS:
                        HideApplianceSelectionButton();
                        SendEvent(FreezeStepView.EVENT_FREEZER_SUCCESS, null);
                        break;

                    case PushButtonApplianceTool.eState.FAIL:
                        HideApplianceSelectionButton();
                        SendEvent(FreezeStepView.EVENT_FREEZER_FAIL, null);
                        break;
                }
            }
            else if (args is PushButtonApplianceTool.eActionEvent)
            {
                PushButtonApplianceTool.eActionEvent actionEvent = (PushButtonApplianceTool.eActionEvent)args;
                switch (actionEvent)
                {
                    case PushButtonApplianceTool.eActionEvent.TAP:
                        SendEvent(FreezeStepView.EVENT_FREEZER_TAP, m_SelectedAppliance);
                        break;
                }
            }
        }
    }
    #endregion

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);

        // The target is the component the current step maps to DEFAULT_TARGET_TAG. It stays hidden
        // until SetDessert places it in the freezer.
        m_FreezingItem = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(DEFAULT_TARGET_TAG));

        if (m_FreezingItem != null)
        {
            m_FreezingItem.gameObject.SetActive(false);
        }
    }

    protected override void InitAppliance(ApplianceTool appliance)
    {
        // Non-freezer appliances skip straight to the base call.
        if (appliance != null && appliance is Freezer)
        {
            if (m_FreezingItem != null)
            {
                // The item is moved under the view before the old freezer is destroyed, so it is
                // not destroyed along with that freezer's hierarchy.
                m_FreezingItem.transform.parent = this.transform;
            }
            if (m_SelectedAppliance != null)
            {
                m_SelectedAppliance.UnregisterObserver(this);
                GameObject.Destroy(m_SelectedAppliance.gameObject);
            }

            m_SelectedAppliance = appliance as Freezer;
            if(m_SelectedAppliance != null)
            {
                m_SelectedAppliance.RegisterObserver(this);
                m_SelectedAppliance.transform.parent = this.transform;
                // The dessert is placed before Init, so the freezer receives an item that is
                // already mounted.
                SetDessert();
                m_SelectedAppliance.Init(m_FreezingItem);
        
                SendEvent(EVENT_FREEZER_FREEZING, null);
            }

            InitializeApplianceToolSelectionButton(appliance);

            PlayApplianceVOs(appliance);
        }
        // Runs for every appliance, after the freezer-specific setup.
        base.InitAppliance(appliance);
    }

    protected override void ReplaceAppliance(ApplianceTool appliance)
    {
        base.ReplaceAppliance(appliance);
        // The base class swaps the appliance first; the new one is then set up like the first.
        InitAppliance(appliance);
    }

    protected override void OnHideCompleted()
    {
        base.OnHideCompleted();
        if (m_FreezingItem != null)
        {
            m_FreezingItem.transform.parent = null;
        }
    }

    protected virtual void SetDessert()
    {
        if (m_FreezingItem != null)
        {
            // Parents the item to the anchor and zeroes its local transform, then turns off its
            // shadow and fits its size.
            m_FreezingItem.transform.parent = this.m_SelectedAppliance.DessertAnchor;
            m_FreezingItem.transform.localPosition = Vector3.zero;
            m_FreezingItem.transform.localEulerAngles = Vector3.zero;
            m_FreezingItem.transform.localScale = Vector3.one;
            m_FreezingItem.gameObject.SetActive(true);
            m_FreezingItem.DesactivateShadow();
            RescaleDessert();
        }
    }

    protected virtual void RescaleDessert()
    {
        // The DraggingZone child's collider serves as the dessert's size; without that child, no
        // rescaling happens.
        Transform draggingZone = m_FreezingItem.transform.Find("DraggingZone");

        if (draggingZone != null)
        {
            float scaleRatio = 0;
            // Width is checked first, and height only if the width fits, so a single ratio is
            // applied. Example: space width 10 gives a limit of 9; a zone width of 12 gives a
            // ratio of 9/12 = 0.75.
            if (draggingZone.collider.bounds.size.x > m_SelectedAppliance.DessertSpace.bounds.size.x * DESSERT_RESCALING_THRESHOLD)
            {
                scaleRatio = (m_SelectedAppliance.DessertSpace.bounds.size.x * DESSERT_RESCALING_THRESHOLD) / draggingZone.collider.bounds.size.x;
            }
            else if (draggingZone.collider.bounds.size.y > m_SelectedAppliance.DessertSpace.bounds.size.y * DESSERT_RESCALING_THRESHOLD)
            {
                scaleRatio = (m_SelectedAppliance.DessertSpace.bounds.size.y * DESSERT_RESCALING_THRESHOLD) / draggingZone.collider.bounds.size.y;
            }
            
            if (scaleRatio != 0)
            {
                this.m_FreezingItem.transform.localScale *= scaleRatio;

                // We need to check for positionning again because it has been rescaled
                float deltaYPosition = draggingZone.collider.bounds.min.y - m_SelectedAppliance.DessertSpace.bounds.min.y;
                this.m_FreezingItem.transform.localPosition = new Vector3(this.m_FreezingItem.transform.localPosition.x,
                                                                          this.m_FreezingItem.transform.localPosition.y - deltaYPosition,
                                                                          this.m_FreezingItem.transform.localPosition.z);
            }
        }
    }

    #region StepView implementation
    protected override void Reset()
    {
        base.Reset();
        if (m_SelectedAppliance != null)
        {
            // The same item is re-used for the new attempt, and clearing the fail flag lets the
            // next failure schedule another reset.
            m_SelectedAppliance.Reset();
            m_SelectedAppliance.Init(m_FreezingItem);
        }
        ShowApplianceSelectionButton();
        m_FailEventSent = false;
    }

    #endregion

    protected virtual void StartReset()
    {
        if (m_FlashAnimation != null)
        {
            // With a flash animation, Reset runs as its completion callback.
            m_FlashAnimation.Play(new BakingFlash.OnStateCompleted(Reset), null);
        }
        else
        {
            Reset();
        }
    }

    /**
     * Called when the freezing fails
     */
    protected virtual void OnFail()
    {
        // Only the first failure of an attempt starts the timer.
        if (!m_FailEventSent)
        {
            m_ResetTimer = WAIT_TIME_BEFORE_SHOWING_RESET_BUTTON;
            m_FailEventSent = true;
        }
    }

    /**
     * Called when the step is completed
     */
    protected virtual void OnSuccess()
    {
        // A successful freeze moves on to the next step.
        OnNextStep();
    }

    private void PlayApplianceVOs(ApplianceTool appliance)
    {
        // When both tiered prompts exist, ImprovedFreezer is checked first, because it is also a
        // Freezer. Otherwise the generic prompt is used if present; with neither, the current
        // prompt key is left unchanged.
        if (m_RecipeStep.PromptVOs.ContainsKey(FreezeStepView.PROMPT_FREEZER_BASIC) &&
            m_RecipeStep.PromptVOs.ContainsKey(FreezeStepView.PROMPT_FREEZER_ENHANCED))
        {
            if (appliance is ImprovedFreezer)
            {
                m_RecipeStep.CurrentPromptKey = FreezeStepView.PROMPT_FREEZER_ENHANCED;
            }
            else if (appliance is Freezer)
            {
                m_RecipeStep.CurrentPromptKey = FreezeStepView.PROMPT_FREEZER_BASIC;
            }
        }
        else if (m_RecipeStep.PromptVOs.ContainsKey(FreezeStepView.PROMPT_FREEZER))
        {
            m_RecipeStep.CurrentPromptKey = FreezeStepView.PROMPT_FREEZER;
        }
    }
}
