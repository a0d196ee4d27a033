/*
 * Base listener whose step-event callback does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class RecipeStepListener : MonoBehaviour {

    public RecipeStepListener() { }

    public virtual void OnRecipeStepEvent<T>( RecipeStepView<T> stepView, T recipeStep, string eventName, System.Object parameter=null ) where T : RecipeStep {}
}
