using System;
using System.Collections.Generic;
using TelraTia.Extensions;

/// <summary>
/// Enforce sequencial add ingredients
/// </summary>
public class AddMultipleIngredientsStepView : AddIngredientsStepView
{
	/// <summary>
	/// Keep track of draggable objects that must do their animation above a bowl
	/// </summary>
	private List<IngredientObject> m_ObjectsOverBowl = new List<IngredientObject>();

	/// <summary>
	/// Keep track of draggable objects that have finished their animations above a bowl
	/// </summary>
	private List<string> m_IngredientAdded = new List<string>();

	/// <summary>
	/// Called by IngredientObject
	/// </summary>
	//------------------------------------
	public override void OnNotify(ISubject subject, object args)
	{
		// Handle back to idle event (back from bowling or dragging)
		if (subject is IngredientObject && args is IngredientObject.eIngredientObjectEvent && 
			(IngredientObject.eIngredientObjectEvent)(int)args == IngredientObject.eIngredientObjectEvent.BACK_TO_IDLE &&
			m_ObjectsOverBowl.Count != 0)
		{
			// Only reached while at least one ingredient is still animating over the bowl; the
			// base handler is skipped so it cannot re-enable buttons early.
			IngredientObject ingredientObject = subject as IngredientObject;
			// Unhooked before the buttons are restored so this object's animation callback cannot
			// fire after it went back to idle.
			ingredientObject.m_OnAnimationOver -= OnIngredientAnimationOver;
			// Re Active the touch state
			ResumePrompt();
			foreach (IngredientObject ingredientObjectOverBowl in m_ObjectsOverBowl)
			{
				if (ingredientObjectOverBowl.m_TouchableObject != null)
				{
					// Ingredients already added stay off; every other one still over the bowl gets
					// its button back.
					ingredientObjectOverBowl.m_TouchableObject.IsActive = !m_IngredientAdded.Contains(ingredientObjectOverBowl.name);
				}
			}
		}
		else
		{
			base.OnNotify(subject, args);
		}


		// Keep track of ingredient object state changed
		if (subject is IngredientObject && args is IngredientObject.eIngredientObjectEvent)
		{
			IngredientObject ingredientObject = subject as IngredientObject;
			switch ((IngredientObject.eIngredientObjectEvent)(int)args)
			{
				case IngredientObject.eIngredientObjectEvent.DRAG_SUCCESSFUL:
					// Add ingredient only if it is a gradient
					if (m_UniqueSelectedIngredientObject != null &&
						m_UniqueSelectedIngredientObject == ingredientObject && 
						!(ingredientObject is IPouring) &&
						!(ingredientObject is NonMeltingTappableIngredientObject))
					{
						// Poured and tappable ingredients never enter this list, so their sequence
						// end never drives the button logic below.
						m_ObjectsOverBowl.Add(ingredientObject);

						// Deactivate buttons
						foreach (IngredientObject stepIngredientObject in m_IngredientObjects)
						{
							if (stepIngredientObject.m_TouchableObject != null && stepIngredientObject != m_UniqueSelectedIngredientObject)
							{
                                // If ingredient needs a specific state we only update its buttons
                                IngredientObject.eIngredientObjectState? ingredientObjectState = stepIngredientObject.CurrentState;
								// A null state counts as "needs a state", since GetValueOrDefault
								// returns NONE for null and the null check is needed to tell them
								// apart.
								if ((ingredientObjectState.GetValueOrDefault() != IngredientObject.eIngredientObjectState.NONE || ingredientObjectState == null) &&
									!(stepIngredientObject is IPouring) && 
									!(stepIngredientObject is NonMeltingTappableIngredientObject))
								{
									stepIngredientObject.m_TouchableObject.IsActive = !m_IngredientAdded.Contains(stepIngredientObject.name);
									continue;
								}
							}
							// Anything not handled above, including the dragged ingredient itself,
							// has its animation stopped.
							stepIngredientObject.StopAnimation();
						}
					}

					// Stop glowing on last ingredeint
					foreach (IngredientObject ingredientObjectOverBowl in m_ObjectsOverBowl)
					{
						if (ingredientObjectOverBowl.m_HintAnimation != null)
						{
							ingredientObjectOverBowl.m_HintAnimation.StopAnimation();
						}
					}
					break;

				case IngredientObject.eIngredientObjectEvent.SEQUENCE_FINISHED:
					// Matched by instance id rather than by name, because two copies may share a
					// name while only one is over the bowl.
					int index = m_ObjectsOverBowl.FindIndex(ing => ing.GetInstanceID() == ingredientObject.GetInstanceID());
					int countBefore = m_ObjectsOverBowl.Count;
					if (index >= 0) 
					{
						m_IngredientAdded.Add(m_ObjectsOverBowl[index].name);
						m_ObjectsOverBowl.RemoveAt(index);
					}
					// The count only changes when the finished ingredient was in the list, so
					// sequences that are not tracked leave the buttons alone.
					if (countBefore != m_ObjectsOverBowl.Count)
					{
						// Buttons come back only once the last tracked ingredient has finished,
						// which keeps the adds in order.
						if (m_ObjectsOverBowl.Count == 0)
						{
							// Activate buttons that are not in the picture
							foreach (IngredientObject stepIngredientObject in m_IngredientObjects)
							{
								if (stepIngredientObject.m_TouchableObject != null)
								{
									// Only ingredients that need a specific state get their buttons back
									stepIngredientObject.m_TouchableObject.IsActive = !m_IngredientAdded.Contains(stepIngredientObject.name) && stepIngredientObject != m_UniqueSelectedIngredientObject && (stepIngredientObject.CurrentState.GetValueOrDefault() != IngredientObject.eIngredientObjectState.NONE || stepIngredientObject.CurrentState == null);
								}
							}
						}
					}

					break;
			}
		}
	}
}
