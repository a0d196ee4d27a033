/// <summary>
/// Intro step listener.
/// </summary>
public class IntroStepListener : CommonRecipeStepListener {

	#region Public Methods
	/// <summary>
	/// The override only passes events to the base, keeping the same form as the other step
	/// listeners.
	/// </summary>
	public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, System.Object parameter) {
		base.OnRecipeStepEvent(stepView, recipeStep, eventName, parameter);

		if(stepView != null)
		{
			//Nothing to do here. Keeping structure alike other recipes
		}
	}

	#endregion
}
