/*
 * Shows the payoff step. It places the step's scene item at the main anchor and may take a recipe
 * photo when the view opens. Going back reopens a completed special order. Confetti and the
 * special order display each arm a shared timer, and OnTimerEnded is the hook subclasses use for
 * what follows.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Non-generic form used when no subclass of PayoffRecipeStep is needed.
/// </summary>
public class PayoffStepView : PayoffStepView<PayoffRecipeStep> {}


public class PayoffStepView<T> : RecipeStepView<T> where T : PayoffRecipeStep
{
    protected const float CONFETTI_DURATION = 4f;
    protected const float SPECIAL_ORDER_ANIMATION_DURATION = 1f;
    protected const float SPECIAL_ORDER_DELAY = 3f;
    protected const string PAYOFF_SCENE_ITEM = "SceneItem";

    protected float m_Timer;

    protected SpecialOrderItem m_SpecialOrderItem;
    protected SpecialOrder m_SpecialOrder;
    protected InterpolationAnimation m_CurrentAnimation;
    protected RecipeItem m_SceneItem;
    
    [SerializeField]
    protected Transform m_MainAnchor;
    [SerializeField]
    protected ConfettiMaker m_ConfettiMaker;
    [SerializeField]
    protected Transform m_SpecialOrderAnchor;
    [SerializeField]
    protected AudioClip m_SpecialOrderClip;
	
	/// <summary>
	/// The timer is skipped while paused, and OnTimerEnded fires once on the frame it crosses zero.
	/// </summary>
	protected override void Update ()
	{
		base.Update();
		if(PauseManager.Instance.IsPaused)
			return;
		
        if (m_Timer > 0f)
        {
            m_Timer -= Time.deltaTime;
            if (m_Timer <= 0f)
            {
                OnTimerEnded();
            }
        }

	}

    public override void OnNotify(ISubject subject, System.Object args)
    {
        base.OnNotify(subject, args); 
        // Any notification from a ConfettiMaker counts as confetti ending; the base class sees it
        // first.
        if(subject is ConfettiMaker)
        {
            OnConfettiEnded();
        }
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);
        // The scene item ID is looked up by the SceneItem tag; without a matching item nothing is
        // registered.
        m_SceneItem = RecipeManager.Instance.GetRecipeItem(m_RecipeStep.RetrieveComponentIDByTag(PAYOFF_SCENE_ITEM));
        if (m_SceneItem != null)
        {
            RegisterRecipeItem(m_SceneItem, m_MainAnchor.position, m_MainAnchor.localScale, true, true);
        }
    }
    
    protected override void OnViewOpened()
    {
        // The photo is taken before the base opening logic runs.
        if (m_RecipeStep.TakeRecipePhotoInPayoff)
        {
            BakingPhotoManager.Instance.TakeRecipePhoto();
        }
        base.OnViewOpened();
    }

    protected override void OnPreviousStep()
    {
        base.OnPreviousStep();
        // Reverses the completion so the special order can be completed again, and drops the link.
        if (m_RecipeStep != null && m_RecipeStep.CompletedSpecialOrder != null)
        {
            m_RecipeStep.CompletedSpecialOrder.IsCompleted = false;
            m_RecipeStep.CompletedSpecialOrder = null;
        }
    }

    protected virtual void StartConfetti()
    {
        m_ConfettiMaker.Begin();
		AudioManager.Instance.PlayPayoffSFX(false);
        // The confetti timer and the special order delay share m_Timer, so arming one replaces the
        // other.
        m_Timer = CONFETTI_DURATION;
    }

    protected virtual void OnConfettiEnded()
    { }

    protected virtual void DisplaySpecialOrder()
    {
        // Moves the special order item to the anchor's world position and rotation at unit scale
        // over one second; non-local interpolation matches the anchor's world values.
        m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_SpecialOrderItem.gameObject, m_SpecialOrderAnchor.position, m_SpecialOrderAnchor.eulerAngles, Vector3.one, SPECIAL_ORDER_ANIMATION_DURATION, InterpolationAnimation.EaseInOutType.Quad, OnSpecialOrderDisplayed, true);
        m_CurrentAnimation._IsLocal = false;
        m_CurrentAnimation.StartAnimation();
    }

    protected virtual void OnSpecialOrderDisplayed(GameObject animatedObj)
    {
        // Starts the three second wait before OnTimerEnded and plays the special order sound.
        m_Timer = SPECIAL_ORDER_DELAY;
        AudioManager.Instance.PlaySFX(m_SpecialOrderClip);
    }

    protected virtual void SpecialOrderVOEnded()
    { }

    protected virtual void SetupSpecialOrder()
    { }

    protected virtual void OnTimerEnded()
    { }
}
