/*
 * Defines the boiling recipe step read from an XML element, and the view that runs it on a Boiler
 * appliance. When the view loads, the bowl named by the current step is fetched and hidden. When a
 * Boiler is supplied, the bowl is parented to its dessert anchor, scaled to fit and passed to
 * Boiler.Init, and the view observes the boiler. A true result from the boiler advances the step.
 * A false result arms a one-second timer that Update counts down before resetting the boiler.
 * State changes and taps are re-sent as step events.
 */
using System.Security;
using System.Collections.Generic;

using UnityEngine;


public class BoilingRecipeStep : EatRecipeStep {
    public BoilingRecipeStep(SecurityElement child) : base(child) {

    }
}

#region BoilingStepView
/// <summary>
/// Non-generic form that fixes the step type to BoilingRecipeStep.
/// </summary>
public class BoilingStepView : BoilingStepView<BoilingRecipeStep> {


}

public class BoilingStepView<T> : RecipeStepView<T> where T : BoilingRecipeStep {
    public const string EVENT_BOILER_FAIL = "BOILER_FAIL";
    public const string EVENT_BOILER_OVERBURN = "BOILER_OVERBURN";
    public const string EVENT_BOILER_SUCCESS = "BOILER_SUCCESS";
    public const string EVENT_BOILER_TAP = "BOILER_TAP";

    protected const float WAIT_TIME_BEFORE_SHOWING_RESET_BUTTON = 1f;
    /// <summary>
    /// The bowl is scaled so it takes at most 90 percent of the boiler's dessert space in width or
    /// height.
    /// </summary>
    protected const float DESSERT_RESCALING_THRESHOLD = 0.9f;

    public BakingFlash m_FlashAnimation;
    protected RecipeItem m_BoilingItem;
    /// <summary>
    /// A value above zero means a reset is pending; Update counts it down.
    /// </summary>
    protected float m_ResetTimer;
    
    private Boiler m_SelectedAppliance;
    /// <summary>
    /// Stops repeated failure notifications from restarting the reset countdown; cleared again by
    /// Reset.
    /// </summary>
    private bool m_FailEventSent;
    
    
    public Boiler Boiler {
        get { return m_SelectedAppliance; }
    }

    #region INHERITED HOOKS METHODS
    protected override void OnDestroy() {
        base.OnDestroy();
        
        m_BoilingItem = null;
        
        if (m_SelectedAppliance != null) {
            m_SelectedAppliance.UnregisterObserver(this);
        }
        
        m_SelectedAppliance = null;
    }
    
    protected override void Update() {
        base.Update();
        
        if (PauseManager.Instance.IsPaused) {
            return;
        }
        
        // Example: OnFail sets 1; about one second later the timer reaches zero or below and Reset
        // runs once, and the negative value then causes no further resets until the next failure.
        if(m_ResetTimer > 0) {
            m_ResetTimer -= Time.deltaTime;

            if(m_ResetTimer <= 0) {
                Reset();
            }
        }
    }
    
    public override void OnNotify(ISubject subject, object args) {
        base.OnNotify (subject, args);
        
        // Notifications from anything other than the current boiler, including a replaced one, are
        // ignored here.
        if (subject == m_SelectedAppliance) {
            if(args is bool) {
                if((bool)args){
                    OnSuccess ();
                }
                else {
                    OnFail ();
                }
            } else if (args is Boiler.eState) {
                switch((Boiler.eState)args) {
                    case Boiler.eState.SUCCESS:
                        SendEvent(EVENT_BOILER_SUCCESS, null);
                        break;
                    case Boiler.eState.FAIL:
                        SendEvent(EVENT_BOILER_FAIL, null);
                        break;
                }                
            }
            else if (args is PushButtonApplianceTool.eActionEvent) {
                switch((PushButtonApplianceTool.eActionEvent)args) {
                    case PushButtonApplianceTool.eActionEvent.TAP:
                        SendEvent(EVENT_BOILER_TAP, m_SelectedAppliance);
                        break;
                }
            }
            
        }
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters) {
        base.OnStepViewLoaded(parameters);

        // The bowl is taken from the recipe's bowls by the current step's bowl key and kept hidden
        // until SetDessert places it in the boiler.
        m_BoilingItem = RecipeManager.Instance.BowlsInRecipe [RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl()];        

        if (m_BoilingItem != null){
            m_BoilingItem.gameObject.SetActive(false);
        }
    }

    protected override void InitAppliance(ApplianceTool appliance) {
        
        // Any other kind of appliance goes straight to the base setup.
        if(appliance != null && appliance is Boiler) {
            if (m_BoilingItem != null) {
                // The bowl is moved under this view first because it may still sit under the
                // previous boiler's dessert anchor, which would be destroyed together with that
                // boiler's GameObject.
                m_BoilingItem.transform.parent = transform;
            }
            
            if (m_SelectedAppliance != null) {
                m_SelectedAppliance.UnregisterObserver (this);
                Destroy (m_SelectedAppliance.gameObject);
            }
            
            m_SelectedAppliance = appliance as Boiler;
            
            // The boiler is observed and set up only when a bowl exists; order matters, since Init
            // receives a bowl that SetDessert has already placed and scaled.
            if (m_SelectedAppliance != null && m_BoilingItem != null) {
                m_SelectedAppliance.RegisterObserver (this);
                m_SelectedAppliance.transform.parent = transform;
                SetDessert();
                m_SelectedAppliance.Init (m_BoilingItem);
                SendEvent (EVENT_BOILER_OVERBURN, null);
            }
        }
        
        base.InitAppliance (appliance);
    }

    protected override void OnHideCompleted() {
        base.OnHideCompleted ();
        // Detaches the bowl once the view has finished hiding, so it no longer sits under the view
        // or the boiler.
        m_BoilingItem.transform.parent = null;
    }
    #endregion

    #region PROTECTED METHODS
    protected virtual void SetDessert () {
        
        // The bowl's local transform is reset onto the dessert anchor before rescaling, so the
        // scale factor applies to a scale of one.
        if (m_BoilingItem != null) {
            m_BoilingItem.transform.parent = m_SelectedAppliance.DessertAnchor;
            m_BoilingItem.transform.localPosition = Vector3.zero;
            m_BoilingItem.transform.localEulerAngles = Vector3.zero;
            m_BoilingItem.transform.localScale = Vector3.one;
            
            m_BoilingItem.gameObject.SetActive(true);
            m_BoilingItem.DesactivateShadow();
            
            RescaleDessert();
        }
    }
      
    protected virtual void RescaleDessert() {
        Transform draggingZone = m_BoilingItem.transform.Find("DraggingZone");
       
        // Example: a dragging zone 5 wide in a space 4 wide exceeds 3.6, so the scale is 3.6 / 5 =
        // 0.72; height is checked only when the width already fits.
        if (draggingZone != null) {
            float scale = 0.0f;
            
            if (draggingZone.collider.bounds.size.x > m_SelectedAppliance.DessertSpace.bounds.size.x * DESSERT_RESCALING_THRESHOLD) {
                scale = (m_SelectedAppliance.DessertSpace.bounds.size.x * DESSERT_RESCALING_THRESHOLD) / draggingZone.collider.bounds.size.x;
            } else if (draggingZone.collider.bounds.size.y > m_SelectedAppliance.DessertSpace.bounds.size.y * DESSERT_RESCALING_THRESHOLD) {
                scale = (m_SelectedAppliance.DessertSpace.bounds.size.y * DESSERT_RESCALING_THRESHOLD) / draggingZone.collider.bounds.size.y;
            }
            
            if (scale != 0) {
                m_BoilingItem.transform.localScale *= scale;
                
                // After scaling, the bowl is moved down by the gap between the dragging zone's
                // bottom and the dessert space's bottom, lining the two bottoms up.
                float shiftY = draggingZone.collider.bounds.min.y - m_SelectedAppliance.DessertSpace.bounds.min.y;
                
                m_BoilingItem.transform.localPosition = new Vector3(
                    m_BoilingItem.transform.localPosition.x,
                    m_BoilingItem.transform.localPosition.y - shiftY,
                    m_BoilingItem.transform.localPosition.z
                );
            }
            
            
        }
    }
    
    protected override void Reset() {
        base.Reset ();

        if(m_SelectedAppliance != null) {
            
            m_SelectedAppliance.Reset();
            // Reset stops the boiler's frozen clip, so Init is needed again to replay and refreeze
            // it with the same bowl.
            m_SelectedAppliance.Init (m_BoilingItem);
        }

        m_FailEventSent = false;
    }

    protected virtual void OnFail() {
        
        if(!m_FailEventSent) {
            
            // Reset is delayed by WAIT_TIME_BEFORE_SHOWING_RESET_BUTTON rather than run at once.
            m_ResetTimer = WAIT_TIME_BEFORE_SHOWING_RESET_BUTTON;
            
            m_FailEventSent = true;
        }
    }
    
    protected virtual void OnSuccess() {
        OnNextStep();
    }
    #endregion
}
#endregion
