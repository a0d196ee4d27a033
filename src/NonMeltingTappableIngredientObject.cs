using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tappable pieces that stay whole: each landed piece is swapped for a matching child of the bowl's
/// special ingredient.
/// </summary>
public class NonMeltingTappableIngredientObject : MeltingIngredientObject
{
	protected List<Animation> m_CurrentlyFallingAnimation = new List<Animation>();
	protected bool m_AddIngredientOnFirstTap = true;

	protected override void Update ()
	{
		if(m_CurrentlyFallingAnimation.Count > 0)
		{
			// Loop through all falling animations
			for(int i = m_CurrentlyFallingAnimation.Count - 1; i >= 0; i--)
			{
				// Once the falling animation is done playing, we place the falling ingredient
				// under the specialingredient
				if(m_CurrentlyFallingAnimation[i].isPlaying == false)
				{
					AttachAnimationToSpecialIngredient(m_CurrentlyFallingAnimation[i]);
					m_CurrentlyFallingAnimation.Remove(m_CurrentlyFallingAnimation[i]);
				}
			}
		}

		// Runs after the swap so base completion checks see pieces already handed over.
		base.Update ();
	}

    protected override void OnTap()
    {
        base.OnTap();
		
		// Track this animation to move it under the ingredient
		if(m_FallingAnimations != null && m_FallingAnimations.Count > 0 && !string.IsNullOrEmpty(m_FallingAnimationName))
		{
			// Tap n tracks piece n-1, the one base.OnTap just started.
			m_CurrentlyFallingAnimation.Add(m_FallingAnimations[m_TapCount-1]);
		}
		
		// If we are giving a bunch like 10 ice cream scoop all at once
		// only give back the ingredient back after the user do container drag
		if(m_AddIngredientOnFirstTap)
		{
            // Credit is given once on the first tap, so later taps only animate.
            m_AddIngredientOnFirstTap = false;
			
			// Display the Ingredient to the UI
	        RecipeManager.Instance.AddIngredientToRecipe(m_RecipeIngredient.IngredientType,
	                                                     m_RecipeIngredient.Quantity,
	                                                     m_RecipeIngredient.QuantityUnit);
	
	        AddIngredientToContainer(false);
		}
    }

    protected override void OnAllIngredientTapped()
    {
        // Delay the container for finishing the adding Ingredient
		// until all falling ingredient particles are done playing
		m_CheckForAllPartsFell = true;
		
		StopPulsing();
    }
	
	protected override bool CheckAllPartsAnimationDone(string animationName)
	{
		if(m_FallingAnimations != null && m_FallingAnimations.Count > 0)
		{
			foreach(Animation fallingAnimation in m_FallingAnimations)
			{
				// Checks any clip, not just the falling one, so queued fell idle clips also delay
				// completion.
				if(fallingAnimation.isPlaying)
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	protected override void OnAllPartsFell()
	{
		m_CheckForAllPartsFell = false;
		
		// We only give the ingredient back once all the particles has reached the container
        UpdateToNextState(m_IsMarkedAsHiding ? eIngredientObjectState.NONE : eIngredientObjectState.EXIT);
	}

    protected virtual void AttachAnimationToSpecialIngredient(Animation animation)
    {
        if (animation != null)
        {
            // Apparently, the ingredient object might be destroyed by this point if user wasn't long enough before switching step. Null check is needed.
            SpecialIngredient lastAddedSpecialIngredient = m_Bowl.BowlContentController.GetLastAddedSpecialIngredient(m_IngredientType);
            if (null != lastAddedSpecialIngredient)
            {
				// Matched by GameObject name, so pieces and bowl children must share names;
				// without a match the piece stays visible.
				Transform t = lastAddedSpecialIngredient.transform.Find(animation.gameObject.name);
				if(null != t)
				{
					t.gameObject.SetActive(true);
					animation.gameObject.SetActive(false);
				}
            }
        }
    }

    #region Exit on previous for non melting ingredient

    /// <summary>
    /// When a step change occured without finishing the ingredient addition, make sure we notified
    /// several components, such as recipe ingredient quantity, RecipeStep nbOfIngredientDelivered, and the bowl content
    /// </summary>
    public override void ExitOnPrevious()
    {
        // Check if at least one ingredient has successfully applied
        if (m_TapCount > 0)
        {
            // Display the Ingredient to the UI
            RecipeManager.Instance.AddIngredientToRecipe(m_RecipeIngredient.IngredientType,
                                                         m_RecipeIngredient.Quantity,
                                                         m_RecipeIngredient.QuantityUnit);

            m_Bowl.AddIngredient(m_RecipeIngredient.IngredientType, m_RecipeIngredient.Quantity, false);
			
            m_RecipeStep.AddIngredientsForStep(m_RecipeIngredient.IngredientType,
                                               m_RecipeIngredient.Quantity,
											   m_RecipeIngredient.QuantityUnit);
            m_RecipeIngredient.RemoveQuantity(m_RecipeIngredient.Quantity);
        }
		
		StopPulsing();
		
		m_CurrentState = eIngredientObjectState.MOVE_BACK_TO_START_ANCHOR;
		MoveBackToStartAnchor();
    }

    #endregion
}
