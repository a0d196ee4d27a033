/*
 * Tilt variant that adds the ingredient to the container when the add animation starts, advances
 * the animation when it ends, and only marks adding complete in OnIngredientsAdded.
 */
using UnityEngine;

public class UnitTiltableIngredientObject : TiltableIngredientObject
{
    protected override void OnIngredientsAdded()
    {
        m_IngredientAnimation.IsAddingCompleted = true;
    }
    
    protected override void OnAddIngredientsAnimationStarted ()
    {
        base.OnAddIngredientsAnimationStarted();
		
        AddIngredientToContainer(false);
    }

    protected override void OnAddIngredientsAnimationEnded()
    {
        m_IngredientAnimation.StartNextAnimation();

        base.OnAddIngredientsAnimationEnded();
    }
}
