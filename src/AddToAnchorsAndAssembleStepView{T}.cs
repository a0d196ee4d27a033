/*
 * Runs a recipe step in which items are dropped onto anchors and may then be assembled. If the
 * step has an AssemblingType, each placement looks up the current dessert, collects its
 * AssembleController children of that type and observes them. Once the anchors are full the
 * controllers are rearmed, or the Next button is shown if the step has no assembling type. The
 * controllers then report ASSEMBLING, which hides the hint, and ASSEMBLED, which counts toward
 * completion. m_AssembledCount is the shared counter: ResetAssembling zeroes it, and the step
 * finishes when it equals the number of collected controllers.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class AddToAnchorsAndAssembleStepView<T> : AddToAnchorsStepView<AddToAnchorsAndAssembleRecipeStep> where T : AddToAnchorsAndAssembleRecipeStep {
    public const string EVENT_ITEM_ADDED_TO_ANCHOR = "ADDED_TO_ANCHOR";
    /// <summary>
    /// Sent with no payload once every collected controller has reported ASSEMBLED.
    /// </summary>
    private const string EVENT_ASSEMBLE_COMPLETE = "ASSEMBLE_COMPLETE";
    
    [SerializeField]
    private LineHintAnimation m_Hint;
    private const string SANDWICH_RECIPE_ITEM_NAME = "Sandwich";
    private const string BREAD_ITEM_IDENTIFIER = "Bread";

    /// <summary>
    /// Set only in LoadAndPlaceItem when the step has an AssemblingType, so it stays null for steps
    /// that only fill anchors.
    /// </summary>
    protected Dessert m_Dessert;
    protected List<AssembleController> m_AssembleControllers;
    /// <summary>
    /// Counts ASSEMBLED notifications since the last ResetAssembling and is compared with
    /// m_AssembleControllers.Count.
    /// </summary>
    protected int m_AssembledCount;

    //--------------------------------------------------------------------------
    // OVERRIDE INHERITED CLASS METHODS
    //--------------------------------------------------------------------------
    public override void OnNotify(ISubject subject, object args) {
        base.OnNotify(subject, args);

        // Only AssembleController subjects sending an eAssemblingEvent are handled here; every
        // other notification goes to the base handler alone.
        if (subject is AssembleController && args is AssembleController.eAssemblingEvent) {
            switch (((AssembleController.eAssemblingEvent)args)) {
                case AssembleController.eAssemblingEvent.ASSEMBLING:
                    OnAssembleControllerAssembling();
                    break;
                case AssembleController.eAssemblingEvent.ASSEMBLED:
                    OnAssembleControllerAssembled();
                    break;
                default:
                    break;
            }
        }
    }
    protected override void OnPreviousStep() {
        // Controllers and the counter are cleared before the base handler leaves the step, so a
        // later return starts assembling from zero.
        ResetAssembling();
        base.OnPreviousStep();
    }

    protected override void OnDisplayCompleted() {
        base.OnDisplayCompleted();

        // Controllers are enabled and the hint started only after the display finishes, so no
        // assembling input is taken while the view is still appearing.
        SetAssembleControllersActive(true);
        SetHintActive(true);
    }

    //--------------------------------------------------------------------------
    // PROTECTED METHODS
    //--------------------------------------------------------------------------
    protected virtual void ResetAssembling() {
        // Does nothing until a dessert has been found, which also guarantees m_AssembleControllers
        // exists for the loop.
        if (m_Dessert != null) {
            foreach (AssembleController assembleController in m_AssembleControllers) {
                assembleController.Reset();
            }
            
            SetAssembleControllersActive(true);
            // Zeroing is needed because completion checks for exact equality with the controller
            // count.
            m_AssembledCount = 0;
            
            // Only a Sandwich dessert has cocktail-pick clippers, so other desserts skip this
            // reset.
            Sandwich sandwich = m_Dessert as Sandwich;
            if (sandwich != null) {
                sandwich.ResetCocktailPickHeightClippers();
            }
        }
    }
    
    /// <summary>
    /// Unity calls this when the app is paused or resumed; on pause every active touch is cancelled
    /// so none carries over the pause.
    /// </summary>
    protected virtual void OnApplicationPause(bool pause) {
        if (pause) {
            TouchManager.Instance.CancelAllTouches();
        }
    }

    protected virtual void OnAssembleControllerAssembled() {
        m_AssembledCount++;
        
        // Example: with 3 controllers, the third ASSEMBLED makes the count 3, which sends the
        // completion event, disables the controllers so they take no more input, and finishes the
        // step.
        if (m_AssembledCount == m_AssembleControllers.Count) {
            SendEvent(EVENT_ASSEMBLE_COMPLETE, null);
            SetAssembleControllersActive(false);
            OnStepFinish();
        }
    }
    
    protected virtual void OnAssembleControllerAssembling(){
        SetHintActive(false);
    }
    
    protected virtual void SetAssembleControllersActive(bool enabled) {
        // The list is null until a placement on an assembling step has collected the controllers.
        if (m_AssembleControllers != null) {
            foreach (AssembleController assembleController in m_AssembleControllers) {
                assembleController.enabled = enabled;
            }
        }
    }

    protected virtual void SetHintActive(bool enabled) {
        if (m_Hint != null) {
            if (enabled) {
                m_Hint.gameObject.SetActive(true);
                m_Hint.StartAnimation();
            } else {
                m_Hint.StopAnimation();
                m_Hint.gameObject.SetActive(false);
            }
        }
    }
    
    protected virtual List<AssembleController> GetAssembleControllers(Dessert dessert) {
        // Reads m_Dessert rather than the argument, and the true flag includes inactive children,
        // so disabled controllers are collected too.
        var controllers = m_Dessert.GetComponentsInChildren<AssembleController>(true);
        var assembleControllers = new List<AssembleController>();
        
        foreach(var controller in controllers) {
            // Controllers are matched to the step by exact string equality of AssemblingType.
            if(controller.AssemblingType == m_RecipeStep.AssemblingType) {                
                assembleControllers.Add(controller);
            }            
        }
        
        return assembleControllers;
    }
    
    protected override void OnItemSetToAnchor(string itemID) {
        // Anchors being full is the trigger: steps with an assembling type rearm their
        // controllers, and steps without one let the player move on through the Next button.
        if (AreAnchorsFull()) {
            if (!string.IsNullOrEmpty(m_RecipeStep.AssemblingType)) {
                ResetAssembling();
            }
            else {
                ShowNextButton();
            }
        }
        if ((null != m_RandomItemSetSFX) && (0 < m_RandomItemSetSFX.Length))
        {
            // The integer Random.Range excludes its upper bound, so the index is always from 0 to
            // Length minus 1.
            int selectedItemIndex = UnityEngine.Random.Range(0, m_RandomItemSetSFX.Length);
            if ((null != m_RandomItemSetSFX[selectedItemIndex]))
            {
                AudioManager.Instance.PlaySFX(m_RandomItemSetSFX[selectedItemIndex]);
            }
        }
        
        // Records the latest placed item on the step, after any reset or Next button.
        m_RecipeStep.SelectedItem = itemID;
    }

    protected override void LoadAndPlaceItem(ItemContainer itemContainer, RecipeItemAnchor anchor){
        // A refused item sends the denial event and returns before anything is placed or
        // collected.
        if (!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId)) {
            SendEvent(ADD_ITEM_DENIED_EVENT_NAME, null);
            return;
        }

        base.LoadAndPlaceItem(itemContainer, anchor);

        if (!string.IsNullOrEmpty(m_RecipeStep.AssemblingType)) {
            // The dessert and its controllers are looked up again on every placement, and this
            // view registers as an observer of each controller found.
            m_Dessert = RecipeManager.Instance.DessertsInRecipe[m_RecipeStep.RecipeStepDessert()] as Dessert;
            m_AssembleControllers = GetAssembleControllers(m_Dessert);            
            foreach (AssembleController controller in m_AssembleControllers) {
                controller.RegisterObserver(this);
            }
        }

        AssembleController assembleController = anchor.GetComponent<AssembleController>();

        // Starts the hint only on the anchor that carries its own AssembleController.
        if (anchor != null && assembleController != null) {
            assembleController.StartHintAnimation();
        }
        
        // The item ID is the payload; CommonRecipeStepListener handles this event name by starting
        // its ingredient-selection timer.
        SendEvent(EVENT_ITEM_ADDED_TO_ANCHOR, itemContainer.m_ItemId);
    }
}
