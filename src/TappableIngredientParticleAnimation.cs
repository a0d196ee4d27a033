/*
 * Particle pouring tool driven by taps. Each Tapped or AllIngredientTapped notice from a
 * TappableIngredientObject puts it in ADDING, which replays the add clip and callback even when it
 * is already adding. When the add clip ends it notifies its observers, and it returns to idle only
 * after all taps are done.
 */
using UnityEngine;

public class TappableIngredientParticleAnimation : ParticleAnimation
{
	public enum eTappableIngredientParticleAnimationAction
	{
		AddAnimationEnded
	}
	protected bool m_AllTapDone;

	public override void OnNotify (ISubject subject, object args)
	{
		if (subject is TappableIngredientObject && args is TappableIngredientObject.eTappableIngredientAction) {
			if ((TappableIngredientObject.eTappableIngredientAction)args == TappableIngredientObject.eTappableIngredientAction.Tapped
                || (TappableIngredientObject.eTappableIngredientAction)args == TappableIngredientObject.eTappableIngredientAction.AllIngredientTapped) {
				UpdateToNextState(eAddIngredientState.ADDING);
			}
			
			if ((TappableIngredientObject.eTappableIngredientAction)args == TappableIngredientObject.eTappableIngredientAction.AllIngredientTapped) {
				m_AllTapDone = true;
			}
		}
	}

	protected override void OnAnimationClipEnd (string animationClipName)
	{
		m_CurrentAnimationName = string.Empty;
		
		// When the In clip ends the state does not move on; the tool waits in PREPARE_ADDING for a
		// tap.
		if (animationClipName == m_InAnimationName) {
		}
		else if (animationClipName == m_AddAnimationName) {
			NotifyObservers(eTappableIngredientParticleAnimationAction.AddAnimationEnded);
			if (m_AllTapDone) {
				UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
			}
		}
		else if (animationClipName == m_BackToIdleAnimationName) {
			UpdateToNextState(eAddIngredientState.IDLE);
		}
	}
	
	protected override void UpdateToNextState (eAddIngredientState nextState)
	{
		eAddIngredientState oldState = m_CurrentState;
        m_CurrentState = nextState;

		if (oldState != nextState) {
        	OnStateChanged(oldState);
		}
        else if (oldState == IngredientAnimation.eAddIngredientState.ADDING) {
			// Re-entering ADDING passes PREPARE_ADDING as the old state, so OnStateChanged runs
			// the ADDING case again.
			OnStateChanged(IngredientAnimation.eAddIngredientState.PREPARE_ADDING);
		}
	}
}
