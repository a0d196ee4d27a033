using System.Collections.Generic;

/// <summary>
/// Lunch in the yard, after the lunchbox has opened: the food made last is eaten on the eating
/// screen, which is given its name (FoodKey: the recipe's name, under which its eating photo and
/// its saved props are kept).
/// </summary>
public class SchoolYardEatingState : SchoolYardState
{
	private const string GO_TO_EATING = "GO_TO_EATING";

	public override void OnBegin()
	{
		base.OnBegin();

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add(GameConstants.FOOD_KEY, RecipeManager.Instance.LastRecipeName);
		FlowManager.Instance.TriggerAction(GO_TO_EATING, parameters);
	}
}
