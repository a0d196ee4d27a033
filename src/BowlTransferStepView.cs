/*
 * Drives the on-screen transfer of contents from one bowl to another for a BowlTransferRecipeStep.
 * LoadStep fetches both bowls' BowlTransferController components from the recipe, subscribes to
 * the source bowl, registers both bowls at anchor positions and computes the destination's start
 * and end fill ratios. OnStepStarted places the bowls and enables pouring. After that, the
 * source's notifications switch prompts, raise the destination's liquid ratio as the source
 * empties, start special-ingredient particles once pouring is under way, and finish the step when
 * the transfer completes. StartClosingSequence disables input and destroys the particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using static BakingEnums;
using IEnumerator = System.Collections.IEnumerator;

/// <summary>
///  generic class of the BowlTransferStepView
/// </summary>
public class BowlTransferStepView : BowlTransferStepView<BowlTransferRecipeStep>
{

}

/// <summary>
/// This recipe step view is made for handling recipe step where we transfer items from a bowl to another.
/// This class looks for 2 BowlTransferController: "BowlTo"
/// and "BowlFrom". The initial scene setup will adjust the visible bowl (per BowlTo and BowlFrom ID)
/// </summary>
public class BowlTransferStepView<T> : RecipeStepView<T> where T : BowlTransferRecipeStep
{
    #region ENUM
    /// <summary>
    /// Prompt names; the DRAG and TILT constants hold the same strings and are what gets written to
    /// CurrentPromptKey.
    /// </summary>
    public enum eBowlTransferPrompts
    {
        Drag,
        Tilt
    }
    #endregion

    #region Constants
    /// <summary>
    /// The special-ingredient particles start once the source mixture ratio falls to this value or
    /// below: a ratio of 0.95 plays nothing, while 0.9 plays them.
    /// </summary>
    private const float MINIMUM_START_POURING_RATIO = 0.9f;
    protected const string DRAG = "Drag";
    protected const string TILT = "Tilt";
    #endregion

    #region Members
    public UIButton m_TransferButton;
    protected BowlTransferController m_BowlTo;
    protected BowlTransferController m_BowlFrom;
    /// <summary>
    /// Destination liquid ratios at the start and end of the transfer; SetInitialRatios sets them
    /// and UpdateBowlTo_FullRatio interpolates between them.
    /// </summary>
    protected float m_BowlTo_FullRatioBeforeFill;
    protected float m_BowlTo_FullRatioAfterFill;
    protected bool m_IsGoToPreviousStep;

    /// <summary>
    /// Subclasses can clear these to keep a bowl from being passed to RegisterRecipeItem in
    /// LoadStep.
    /// </summary>
    protected bool m_RegisterBowlToAsRecipeItem = true;
    protected bool m_RegisterBowlFromAsRecipeItem = true;

    /// <summary>
    /// Makes the particles play at most once per view instance; nothing in this class resets it.
    /// </summary>
    private bool m_DroppablesPlayed = false;
    private List<ParticleSystem> m_SpecialIngredientDroppables = new List<ParticleSystem>();
    #endregion

    #region Properties
    /// <summary>
    /// Access to the BowlTransferSceneSetup
    /// </summary>
    protected BowlTransferSceneSetup CustomSceneSetup
    {
        get
        {
            return SceneSetup as BowlTransferSceneSetup;
        }
    }
    #endregion

    #region View Members
    protected override void Awake()
    {
        base.Awake();

        if (m_TransferButton != null)
        {
            // Stays hidden until OnStepStarted, so the transfer cannot be triggered while the view
            // opens.
            m_TransferButton.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {

        base.OnDestroy();
        m_TransferButton = null;

        m_BowlTo = null;

        // LoadStep registers an observer only on the source bowl, so only the source bowl is
        // unregistered here.
        if (m_BowlFrom != null)
        {
            m_BowlFrom.UnregisterObserver(this);
            m_BowlFrom = null;
        }
    }

    public override void LoadStep()
    {
        base.LoadStep();

        if (m_RecipeStep != null)
        {
            // RetrieveBowl checks the ID against BowlFrom first, so these two calls fill
            // m_BowlFrom and m_BowlTo. The source bowl must exist in BowlsInRecipe, because the
            // next line dereferences m_BowlFrom.
            RetrieveBowl(m_RecipeStep.BowlFrom);
            RetrieveBowl(m_RecipeStep.BowlTo);
            m_BowlFrom.RegisterObserver(this);

            // Particles are built only when the step configures a resource path for them.
            if (!string.IsNullOrEmpty(m_RecipeStep.TransferSpecialIngredientsDroppablePath))
            {
                CreateSpecialIngredientDroppables();
            }

            // register bowls to item positionner
            if (CustomSceneSetup != null)
            {
                Bowl bowlTo = m_BowlTo != null ? m_BowlTo.GetComponent<Bowl>() : null;
                Transform bowlToAnchor = CustomSceneSetup.m_BowlToAnchor;

                if (bowlTo != null && bowlToAnchor != null && m_RegisterBowlToAsRecipeItem)
                {
                    // The display position is the anchor plus the bowl's own offset: an anchor at
                    // (0,0,0) with an offset of (0,1,0) gives (0,1,0).
                    Vector3 displayLocation = bowlToAnchor.position + m_BowlTo.m_BowlTransferOffset;
                    // The destination bowl passes true here and the source bowl passes false; what
                    // that flag means is decided inside RegisterRecipeItem.
                    RegisterRecipeItem(bowlTo, displayLocation, bowlToAnchor.localScale, true, true);
                }

                Bowl bowlFrom = m_BowlFrom != null ? m_BowlFrom.GetComponent<Bowl>() : null;
                Transform bowlFromAnchor = CustomSceneSetup.m_BowlFromAnchor;

                if (bowlFrom != null && bowlFromAnchor != null && m_RegisterBowlFromAsRecipeItem)
                {
                    Vector3 displayLocation = bowlFromAnchor.position + m_BowlFrom.m_BowlTransferOffset;
                    // When the step moves the source to a pouring anchor, the bowl is registered
                    // at its current world position instead of its anchor; OnStepStarted then
                    // calls MoveToTransferAnchor.
                    if (m_RecipeStep.MoveToPouringAnchor && m_BowlTo != null)
                    {
                        displayLocation = bowlFrom.transform.position;
                    }

                    RegisterRecipeItem(bowlFrom, displayLocation, bowlFromAnchor.localScale, false, true);
                }
            }       

            // Must run after the bowls are resolved, because it reads both mixture controllers.
            SetInitialRatios();
            // The step starts on the drag prompt; READY_TO_POUR later switches it to the tilt
            // prompt.
            m_RecipeStep.CurrentPromptKey = DRAG;
        }
    }

    #endregion

    #region IObserver members
    public override void OnNotify(ISubject subject, System.Object args)
    {
        base.OnNotify(subject, args);

        // Event enum arguments only change prompts. Any other notification from a controller is
        // treated as progress: either the transfer is complete or a partial pour has happened.
        if (args is BowlTransferController.eBowlObjectEvent)
        {
            HandleBowlTransferEvent((BowlTransferController.eBowlObjectEvent)args);
        }
        else if (subject is BowlTransferController)
        {
            BowlTransferController bowlTransferController = (BowlTransferController)subject;
            if (bowlTransferController.IsTransferCompleted)
            {
                OnTransferOver();

                // On completion the destination is set exactly to its end ratio, so the result
                // does not depend on the last interpolated value.
                if (m_BowlTo.m_MixtureController != null)
                {
                    m_BowlTo.m_MixtureController.m_LiquidFullRatio = m_BowlTo_FullRatioAfterFill;
                }
            }
            else
            {
                UpdateBowlTo_FullRatio();
            }
        }
    }
    #endregion

    #region Members    
    /// <summary>
    /// Prompts pause while the user drags or pours, and resume when the bowl goes idle, becomes
    /// ready to pour or stops pouring. READY_TO_POUR also switches the prompt key to TILT. Any
    /// other value is ignored.
    /// </summary>
    protected virtual void HandleBowlTransferEvent(BowlTransferController.eBowlObjectEvent bowlTransferEvent)
    {
        switch (bowlTransferEvent)
        {
            case BowlTransferController.eBowlObjectEvent.BACK_TO_IDLE:
                ResumePrompt();
                break;
            case BowlTransferController.eBowlObjectEvent.DRAG_BEGAN:
                PausePrompt();
                break;
            case BowlTransferController.eBowlObjectEvent.POURING_DONE:
                PausePrompt();
                break;
            case BowlTransferController.eBowlObjectEvent.POURING_STARTED:
                PausePrompt();
                break;
            case BowlTransferController.eBowlObjectEvent.READY_TO_POUR:
                m_RecipeStep.CurrentPromptKey = TILT;
                ResumePrompt();
                break;
            case BowlTransferController.eBowlObjectEvent.POURING_STOPPED:
                ResumePrompt();
                break;
        }
    }

    protected override void Reset()
    {
        base.Reset();

        // Fetches a bowl again only when its field is null.
        if (m_BowlFrom == null)
        {
            RetrieveBowl(m_RecipeStep.BowlFrom);
        }

        if (m_BowlTo == null)
        {
            RetrieveBowl(m_RecipeStep.BowlTo);
        }

        if (CustomSceneSetup != null)
        {
            Transform bowlToAnchor = CustomSceneSetup.m_BowlToAnchor;
            if (bowlToAnchor != null)
            {
                // The destination is restored with the ingredients and coloring the step added;
                // the source is restored with the ingredients the step removed and no coloring.
                m_BowlTo.ResetBowl(bowlToAnchor, m_RecipeStep.AddedIngredientsToBowl, m_RecipeStep.AddedFoodColoringToBowl);
            }
            Transform bowlFromAnchor = CustomSceneSetup.m_BowlFromAnchor;
            if (bowlFromAnchor != null)
            {
                m_BowlFrom.ResetBowl(bowlFromAnchor, m_RecipeStep.RemovedIngredientsFromBowl, null);
            }
        }
    }

    /// <summary>
    /// Initialize bowlFrom and bowlTo, then enable the transfert
    /// </summary>
    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        if (CustomSceneSetup != null)
        {
            Transform bowlFromAnchor = CustomSceneSetup.m_BowlFromAnchor;
            if (bowlFromAnchor != null)
            {
                // The source receives the destination bowl as its target, while the destination is
                // initialised with no target, so only the source pours.
                Bowl destinationBowl = m_BowlTo.GetComponent<Bowl>();
                m_BowlFrom.InitBowlTransfer(bowlFromAnchor, destinationBowl);
            }

            Transform bowlToAnchor = CustomSceneSetup.m_BowlToAnchor;
            if (bowlToAnchor != null)
            {
                m_BowlTo.InitBowlTransfer(bowlToAnchor, null);
            }

            if (m_RecipeStep.MoveToPouringAnchor)
            {
                m_BowlFrom.MoveToTransferAnchor();
            }
        }
        // Enabled only after both bowls have been initialised on their anchors.
        m_BowlFrom.EnableBowlTransfer(true);

        // When a transfer button exists it is shown; otherwise the source bowl is made draggable
        // instead.
        if (m_TransferButton != null)
        {
            m_TransferButton.SetActive(true);
        }
        else
        {
            m_BowlFrom.GetComponent<BakingTouchableObject>().IsDraggable = true;
        }
    }

    protected override void StartClosingSequence()
    {
        // Returns early once the view is CLOSED, so the closing steps below do not run a second
        // time.
        if (this.State == eStateId.CLOSED)
        {
            return;
        }

        if (m_TransferButton != null)
        {
            m_TransferButton.SetActive(false);
        }
        else
        {
            m_BowlFrom.GetComponent<BakingTouchableObject>().IsDraggable = false;
        }

        base.StartClosingSequence();

        // Disabling the transfer and cleaning up the particles happen after the base closing
        // sequence has started.
        m_BowlFrom.EnableBowlTransfer(false);
        DestroySpecialIngredientDroppables();
    }

    /// <summary>
    /// look for a Bowl from the recipe item by its type and keep it as bowlFrom or bowlTo
    /// we need to have a unique bowl per type
    /// </summary>
    /// <param name="bowlType">bowl type</param>
    protected virtual void RetrieveBowl(string bowlType)
    {
        // A bowl ID missing from the recipe is skipped and the field keeps its value. If BowlFrom
        // and BowlTo are the same ID, only m_BowlFrom is set. The source controller also receives
        // the step's transfer percentage.
        if (RecipeManager.Instance.BowlsInRecipe.ContainsKey(bowlType))
        {
            Bowl bowl = RecipeManager.Instance.GetRecipeItem<Bowl>(bowlType, eComponentTypes.BOWL);
            if (bowlType == m_RecipeStep.BowlFrom)
            {
                m_BowlFrom = bowl.GetComponent<BowlTransferController>();
                m_BowlFrom.TransferPercentage = m_RecipeStep.TransferPercentage;
            }
            else if (bowlType == m_RecipeStep.BowlTo)
            {
                m_BowlTo = bowl.GetComponent<BowlTransferController>();
            }
        }
    }

    /// <summary>
    /// Copies the content of bowlTo into bowlFrom
    /// </summary>
    protected virtual void CopyBowlContent()
    {
        m_BowlFrom.GetComponent<Bowl>().CopyContentFrom(m_BowlTo.GetComponent<Bowl>());
    }

    /// <summary>
    /// This function gets called when a transfer was completed
    /// </summary>
    protected virtual void OnTransferOver()
    {
        // When the view is heading to the previous step, a completed transfer does not finish the
        // step.
        if(m_StepState != eStepState.GOING_TO_PREVIOUS)
        {
            OnStepFinish();
        }
    }

    protected virtual void UpdateBowlTo_FullRatio()
    {
        if (m_BowlTo.m_MixtureController != null)
        {
            float bowlFrom_MixtureRatio = m_BowlFrom.m_MixtureController.CurrentMixtureRatio;
            // A linear interpolation driven by how far the source has emptied: with before 0.2,
            // after 0.8 and a source ratio of 0.75, the destination becomes 0.2 + 0.6 × 0.25 =
            // 0.35. The source must have a mixture controller whenever the destination has one.
            m_BowlTo.m_MixtureController.m_LiquidFullRatio = m_BowlTo_FullRatioBeforeFill + (m_BowlTo_FullRatioAfterFill - m_BowlTo_FullRatioBeforeFill) * (1 - bowlFrom_MixtureRatio);

            if (bowlFrom_MixtureRatio <= MINIMUM_START_POURING_RATIO && m_DroppablesPlayed == false)
            {
                m_DroppablesPlayed = true;
                foreach (ParticleSystem droppable in m_SpecialIngredientDroppables)
                {
                    droppable.Play();
                }
            }
        }
    }

    /// <summary>
    /// Sets the initial ratios between bowlTo, bowlFrom and the bowl transfer. Each bowl transfer type does a full transfer
    /// by reducing a percentage on bowlFrom. Based on the bowlFrom ratio, bowlTo will increase up to a percentage.
    /// </summary>
    protected void SetInitialRatios()
    {
        //init content of Bowl from
        if (m_BowlFrom != null && m_BowlFrom.m_MixtureController != null)
        {
            // -1 means the step left this value unset, so the bowl keeps its current ratio.
            if (m_RecipeStep.BowlFrom_BeforeFill != -1)
            {
                m_BowlFrom.m_MixtureController.m_LiquidFullRatio = m_RecipeStep.BowlFrom_BeforeFill;
            }
        }

        //init content of Bowl To
        if (m_BowlTo != null && m_BowlTo.m_MixtureController != null)
        {
            if (m_RecipeStep.BowlTo_BeforeFill != -1)
            {
                m_BowlTo_FullRatioBeforeFill = m_RecipeStep.BowlTo_BeforeFill;
                m_BowlTo.m_MixtureController.m_LiquidFullRatio = m_RecipeStep.BowlTo_BeforeFill;
            }
            else
            {
                // With no configured values, the bowl's current ratio is both the start and the
                // end, so interpolation leaves it unchanged.
                m_BowlTo_FullRatioBeforeFill = m_BowlTo.m_MixtureController.m_LiquidFullRatio;
            }

            if (m_RecipeStep.BowlTo_AfterFill != -1)
            {
                m_BowlTo_FullRatioAfterFill = m_RecipeStep.BowlTo_AfterFill;
            }
            else
            {
                m_BowlTo_FullRatioAfterFill = m_BowlTo.m_MixtureController.m_LiquidFullRatio;
            }
        }
    }
    #endregion

    #region Special ingredients members
    private void CreateSpecialIngredientDroppables()
    {
        BowlContentController bowlContentController = m_BowlFrom.GetComponent<BowlContentController>();
        if (bowlContentController != null)
        {
            GameObject droppableFX = null;
            ParticleSystem particleSystem = null;

            Transform particleSysParent = null;
            float fxZDepth = 0.0f;
            // The effects are parented at the depth of the first content's transfer particle
            // system, and that first content must be a DynamicMixture for the cast. With no
            // contents, the effects have no parent and a depth of 0.
            if (bowlContentController.m_BowlContents.Count > 0)
            {
                DynamicMixture firstDynamicMixture = (DynamicMixture)bowlContentController.m_BowlContents[0];
                fxZDepth = firstDynamicMixture.m_TransferParticleSystem.transform.localPosition.z;
                particleSysParent = firstDynamicMixture.m_TransferParticleSystem.transform.parent;
            }

            foreach (KeyValuePair<string, List<SpecialIngredient>> pair in bowlContentController.SpecialIngredients)
            {
                // Only the first special ingredient of each type decides whether that type can
                // transfer, and at most one effect is created per type.
                if (pair.Value.Count > 0)
                {
                    SpecialIngredient si = pair.Value[0];

                    if (si.CanTransferBowls)
                    {
                        // The resource path is the configured prefix followed by the special
                        // ingredient's key: a prefix "FX/" and a key "sprinkles" load
                        // "FX/sprinkles".
                        droppableFX = Instantiate(Resources.Load(m_RecipeStep.TransferSpecialIngredientsDroppablePath + pair.Key)) as GameObject;

                        if (droppableFX != null)
                        {
                            droppableFX.transform.parent = particleSysParent;
                            droppableFX.transform.localPosition = new Vector3(0.0f, 0.0f, fxZDepth);
                            droppableFX.transform.localScale = Vector3.one;

                            particleSystem = droppableFX.GetComponent<ParticleSystem>();
                            if (particleSystem != null)
                            {
                                // An effect is kept only if it has a ParticleSystem on its root
                                // object; effects without one are never played or destroyed by
                                // this class.
                                m_SpecialIngredientDroppables.Add(particleSystem);
                            }
                        }
                    }
                }
            }
        }
    }

    private void DestroySpecialIngredientDroppables()
    {
        foreach (ParticleSystem ps in m_SpecialIngredientDroppables)
        {
            // Destroys each effect's whole object, not only its particle component; the list is
            // then emptied, so a second call does nothing.
            Destroy(ps.gameObject);
        }
        m_SpecialIngredientDroppables.Clear();
    }
    #endregion
}
