using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reveal payoff: the step's "SceneItem" is placed at the main anchor hidden, then revealed when the
/// step starts (through the view's RevealAnimation when there is one); the step ends once the reveal
/// and the payoff time have passed.
/// </summary>
public class RevealPayoffStepView<T> : RecipeStepView<T> where T : RevealPayoffRecipeStep
{
    protected const string PAYOFF_SCENE_ITEM = "SceneItem";
    protected const float PAYOFF_DURATION = 3f;

    [SerializeField]
    protected Transform m_MainAnchor;
    [SerializeField]
    protected RevealAnimation m_RevealAnimation;
    [SerializeField]
    protected float m_PayoffDuration = PAYOFF_DURATION;

    protected RecipeItem m_SceneItem;
    protected float m_Timer;

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);

        m_SceneItem = RecipeManager.Instance.GetRecipeItem(m_RecipeStep.RetrieveComponentIDByTag(PAYOFF_SCENE_ITEM));
        if (m_SceneItem != null)
        {
            if (m_MainAnchor != null)
            {
                m_SceneItem.transform.position = m_MainAnchor.position;
                m_SceneItem.transform.localScale = m_MainAnchor.localScale;
            }
            m_SceneItem.gameObject.SetActive(false);
        }
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        m_Timer = m_PayoffDuration;
        if (m_RevealAnimation != null && m_SceneItem != null)
        {
            m_RevealAnimation.m_ObjectToReveal = m_SceneItem.gameObject;
            m_RevealAnimation.Reveal();
            m_Timer += m_RevealAnimation.m_AnimationDelay + m_RevealAnimation.m_RevealDelay;
        }
        else if (m_SceneItem != null)
        {
            m_SceneItem.gameObject.SetActive(true);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_Timer > 0f)
        {
            m_Timer -= Time.deltaTime;
            if (m_Timer <= 0f)
            {
                OnStepFinish();
            }
        }
    }

    /// <summary>
    /// The revealed item is not one of the positioner's, so it is put away here.
    /// </summary>
    protected override void OnStepChanged()
    {
        base.OnStepChanged();
        if (m_SceneItem != null)
        {
            m_SceneItem.gameObject.SetActive(false);
        }
    }
}
