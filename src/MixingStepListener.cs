/// <summary>
/// Mixing step listener.
/// </summary>
public class MixingStepListener : CommonRecipeStepListener {

	#region Public Methods
	/// <summary>
	/// Forwards each event to the base listener; a MIXING_FAIL event from a non-null view reaches
	/// an empty block.
	/// </summary>
	public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, System.Object parameter) {
		base.OnRecipeStepEvent(stepView, recipeStep, eventName, parameter);

		if(stepView != null && eventName.Equals("MIXING_FAIL")) {
		}
	}
	#endregion
}
