using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dipping step: the dessert (or, with useApplianceForDipping, the step's tool) is dragged into the
/// step bowl and dipped. Every DippingController on it runs its drag and dip sequence; once each
/// one reports its sequence completed, the step finishes.
/// </summary>
public class DippingStepView<T> : RecipeStepView<T> where T : DippingRecipeStep
{
    /// <summary>
    /// Component tag of the item dipped by hand; without it the step's dessert is dipped.
    /// </summary>
    protected const string DIPPED_ITEM_TAG = "ObjectToDip";

    protected Bowl m_Bowl = null;
    protected RecipeItem m_Dessert = null;
    protected List<DippingController> m_DippingControllers = new List<DippingController>();
    protected List<DippingController> m_CompletedControllers = new List<DippingController>();

    protected DippingSceneSetup CustomSceneSetup
    {
        get { return SceneSetup as DippingSceneSetup; }
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);

        m_Bowl = RecipeManager.Instance.GetRecipeItem(m_RecipeStep.RecipeStepBowl()) as Bowl;
        string dippedItemId = m_RecipeStep.RetrieveComponentIDByTag(DIPPED_ITEM_TAG);
        if (string.IsNullOrEmpty(dippedItemId))
        {
            dippedItemId = m_RecipeStep.RecipeStepDessert();
        }
        m_Dessert = RecipeManager.Instance.GetRecipeItem(dippedItemId);

        if (CustomSceneSetup != null)
        {
            Transform dessertAnchor = CustomSceneSetup.m_DessertAnchor;
            if (m_Dessert != null && dessertAnchor != null)
            {
                RegisterRecipeItem(m_Dessert, dessertAnchor.position, dessertAnchor.localScale, false, true);
            }

            Transform bowlAnchor = CustomSceneSetup.m_BowlAnchor;
            if (m_Bowl != null && bowlAnchor != null)
            {
                RegisterRecipeItem(m_Bowl, bowlAnchor.position, bowlAnchor.localScale, true, CustomSceneSetup.m_MoveBowlIntoScene);
            }
        }
    }

    /// <summary>
    /// With appliance dipping, the tool comes in at the appliance anchor; it is the item dipped.
    /// </summary>
    protected override void InitAppliance(ApplianceTool appliance)
    {
        if (appliance != null && m_RecipeStep.UseApplianceForDipping)
        {
            if (CustomSceneSetup != null && CustomSceneSetup.m_ApplianceAnchor != null)
            {
                Transform applianceAnchor = CustomSceneSetup.m_ApplianceAnchor;
                RegisterRecipeItem(appliance, applianceAnchor.position, applianceAnchor.localScale, false, true);
            }
            m_ItemPositionner.DisplaySingleItem(appliance, null);

            // The dip and reveal tool comes in dry, set for dipping, and goes back to its anchor
            // after each dip, as DipAndRevealStepView sets it.
            DipAndRevealTool tool = appliance as DipAndRevealTool;
            if (tool != null)
            {
                tool.HideDippingLayer();
                tool.UpdateToolFunction(DipAndRevealTool.eFunction.DIPPING);
                tool.SetInitialAnchorValues(CustomSceneSetup != null ? CustomSceneSetup.m_ApplianceAnchor : null);
            }
        }

        base.InitAppliance(appliance);
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        RecipeItem dippedItem = m_RecipeStep.UseApplianceForDipping ? m_CurrentApplianceTool : m_Dessert;
        m_DippingControllers.Clear();
        m_CompletedControllers.Clear();
        if (dippedItem != null)
        {
            m_DippingControllers.AddRange(dippedItem.GetComponentsInChildren<DippingController>());
        }

        foreach (DippingController controller in m_DippingControllers)
        {
            controller.RegisterObserver(this);
            if (m_Bowl != null)
            {
                controller.Init(m_Bowl);
            }
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject is DippingController && args is DippingController.eDippingEvent)
        {
            switch ((DippingController.eDippingEvent)args)
            {
            case DippingController.eDippingEvent.DRAG_BEGAN:
                PausePrompt();
                InactivityManager.Instance.StopAllInactivityObjects();
                break;

            case DippingController.eDippingEvent.DRAG_RELEASE_OUTSIDE_TARGET_ZONE:
                ResumePrompt();
                InactivityManager.Instance.StartInactivityObject();
                break;

            case DippingController.eDippingEvent.BACK_TO_IDLE:
                ResumePrompt();
                break;

            case DippingController.eDippingEvent.DIP_COMPLETED:
                OnDipped(subject as DippingController);
                break;

            case DippingController.eDippingEvent.DIP_SEQUENCE_COMPLETED:
                OnDippingSequenceCompleted(subject as DippingController);
                break;
            }
        }
    }

    /// <summary>
    /// The dipped part takes a layer of the bowl's content, tinted like it, as DipAndRevealStepView
    /// does for its tool; the bowl is told.
    /// </summary>
    protected virtual void OnDipped(DippingController controller)
    {
        IDippable dippable = controller.GetComponent<RecipeItem>() as IDippable;
        if (dippable != null && m_Bowl != null)
        {
            dippable.RevealDippingLayer(m_Bowl.GetAverageTint());
        }
        if (m_Bowl is IDippingContainer)
        {
            (m_Bowl as IDippingContainer).OnObjectDipped();
        }
    }

    /// <summary>
    /// The step ends when every dipped part has finished its sequence.
    /// </summary>
    protected virtual void OnDippingSequenceCompleted(DippingController controller)
    {
        if (!m_CompletedControllers.Contains(controller))
        {
            m_CompletedControllers.Add(controller);
        }
        if (m_CompletedControllers.Count >= m_DippingControllers.Count)
        {
            OnStepFinish();
        }
    }

    protected override void OnStepChanged()
    {
        foreach (DippingController controller in m_DippingControllers)
        {
            if (controller != null)
            {
                controller.OnStepChange();
                controller.UnregisterObserver(this);
            }
        }
        base.OnStepChanged();
    }

    protected override void Reset()
    {
        base.Reset();

        m_CompletedControllers.Clear();
        foreach (DippingController controller in m_DippingControllers)
        {
            if (controller != null)
            {
                controller.Reset();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        foreach (DippingController controller in m_DippingControllers)
        {
            if (controller != null)
            {
                controller.UnregisterObserver(this);
            }
        }
        m_DippingControllers.Clear();
        m_CompletedControllers.Clear();
        m_Bowl = null;
        m_Dessert = null;
    }
}
