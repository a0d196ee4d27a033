/*
 * A state-driven add animation that enters PREPARE_ADDING when started and moves from ADDING to
 * BACK_TO_IDLE when advanced or stopped; in any other state, advancing and stopping do nothing.
 */
using UnityEngine;

public class GenericDropIngredientAnimation : IngredientAnimation
{
	public override void StartAnimation()
	{
		UpdateToNextState(eAddIngredientState.PREPARE_ADDING);
	}
	public override void StartNextAnimation()
	{
		if(m_CurrentState == eAddIngredientState.ADDING)
		{
			UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
		}
	}

	public override void StopAnimation()
	{
		if(m_CurrentState == eAddIngredientState.ADDING)
		{
			StartNextAnimation();
		}
	}
}
