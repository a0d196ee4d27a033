/// <summary>
/// Freeze step listener.
/// </summary>
public class FreezeStepListener : CommonRecipeStepListener {
	#region Constants

	private const string FREEZER_FAIL = "FREEZER_FAIL";

	#endregion

	#region Public Methods
	/// <summary>
	/// Forwards every event to the base listener, then looks further only when the view is a
	/// FreezeStepView; there a FREEZER_FAIL event matches a case that does nothing.
	/// </summary>
	public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, System.Object parameter) {
		base.OnRecipeStepEvent(stepView, recipeStep, eventName, parameter);

		if(stepView != null && stepView as FreezeStepView != null) {
			switch(eventName) {
				case FREEZER_FAIL:
				break;
			}
		}
	}
	#endregion
}
