using UnityEngine;

/// <summary>
/// Lunchbox payoff: when the recipe's current special order has all its requests met it is marked
/// completed here; then confetti, the completed order slides to its anchor, the payoff states of
/// the screen's PayoffContext run (the reward earned, the order's result, the lunchbox chosen), and
/// the step ends. Going back un-completes the order (PayoffStepView.OnPreviousStep).
/// </summary>
public class LunchBoxPayoffStepView<T> : PayoffStepView<T> where T : LunchBoxPayoffRecipeStep
{
    protected const string SPECIAL_ORDER_ITEM_PREFAB_NAME = "SpecialOrderItem";

    protected enum ePayoffPhase
    {
        NONE,
        CONFETTI,
        SPECIAL_ORDER,
        PAYOFF_STATES,
        DONE,
    }

    protected ePayoffPhase m_PayoffPhase = ePayoffPhase.NONE;

    private PayoffContext m_PayoffContext;
    private bool m_IsPayoffStateBegun;

    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        SetupSpecialOrder();

        if (m_ConfettiMaker != null)
        {
            m_PayoffPhase = ePayoffPhase.CONFETTI;
            StartConfetti();
        }
        else
        {
            DisplaySpecialOrderOrFinish();
        }
    }

    /// <summary>
    /// Completes the current special order when every request is accomplished, and loads its card.
    /// </summary>
    protected override void SetupSpecialOrder()
    {
        base.SetupSpecialOrder();

        Recipe recipe = RecipeManager.Instance.Recipe;
        SpecialOrder specialOrder = (recipe != null) ? recipe.CurrentSpecialOrder : null;
        if (specialOrder == null || specialOrder.IsLocked || specialOrder.IsCompleted || !specialOrder.IsAllRequestsAccomplished)
        {
            return;
        }

        m_SpecialOrder = specialOrder;
        m_SpecialOrder.IsCompleted = true;
        m_RecipeStep.CompletedSpecialOrder = m_SpecialOrder;
        RecipeManager.Instance.NewlyCompletedSpecialOrder = m_SpecialOrder;
        RecipeManager.Instance.CompletedSpecialOrder = true;

        // An order DynamicOrderManager made (named recipe_level_time, DynamicOrderRecipe.cs:104)
        // is a challenge: completing it completes its level, unlocks its reward and makes the
        // recipe's next order. The orders of SpecialOrders.xml (recipe_n) are not.
        if (m_SpecialOrder.OrderName.Split('_').Length > 2)
        {
            DynamicOrderManager.Instance.CompleteOrder(m_SpecialOrder);
        }

        if (m_SpecialOrderAnchor != null)
        {
            if (m_SpecialOrderItem != null)
            {
                Destroy(m_SpecialOrderItem.gameObject);
            }
            m_SpecialOrderItem = RecipeAssetsLoader.LoadAssetItem<SpecialOrderItem>(SPECIAL_ORDER_ITEM_PREFAB_NAME, string.Empty);
            if (m_SpecialOrderItem != null)
            {
                m_SpecialOrderItem.transform.parent = transform;
                m_SpecialOrderItem.UpdateItem(m_SpecialOrder, true);
            }
        }
    }

    protected override void OnTimerEnded()
    {
        base.OnTimerEnded();

        switch (m_PayoffPhase)
        {
        case ePayoffPhase.CONFETTI:
            DisplaySpecialOrderOrFinish();
            break;
        case ePayoffPhase.SPECIAL_ORDER:
            RunPayoffStatesOrFinish();
            break;
        }
    }

    /// <summary>
    /// The step ends once the payoff states have run: the machine stops after the last one.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_PayoffPhase == ePayoffPhase.PAYOFF_STATES)
        {
            if (m_PayoffContext.CurrentState != null)
            {
                m_IsPayoffStateBegun = true;
            }
            else if (m_IsPayoffStateBegun)
            {
                m_PayoffPhase = ePayoffPhase.DONE;
                OnStepFinish();
            }
        }
    }

    protected virtual void RunPayoffStatesOrFinish()
    {
        m_PayoffContext = GetComponentInChildren<PayoffContext>();
        if (m_PayoffContext != null)
        {
            m_PayoffPhase = ePayoffPhase.PAYOFF_STATES;
            m_IsPayoffStateBegun = false;
            m_PayoffContext.SetCurrentState(ePayoffStateId.REWARDVALIDATION_STATE);
        }
        else
        {
            m_PayoffPhase = ePayoffPhase.DONE;
            OnStepFinish();
        }
    }

    protected virtual void DisplaySpecialOrderOrFinish()
    {
        if (m_SpecialOrderItem != null)
        {
            // OnSpecialOrderDisplayed starts the delay that ends this phase.
            m_PayoffPhase = ePayoffPhase.SPECIAL_ORDER;
            DisplaySpecialOrder();
        }
        else
        {
            RunPayoffStatesOrFinish();
        }
    }
}
