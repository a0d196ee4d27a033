using System.Collections;

/// <summary>
/// First payoff state: when the recipe completed its special order and the order gives a reward,
/// the reward is the one just earned: its key in the recipe's table of Configuration.json
/// (Reward1..RewardN) is RecipeManager.m_LastRewardEarned, and its item id is saved as
/// GameConstants.LAST_REWARD_GAINED_ITEM_ID, for the lunchbox trays to show it as new. It then goes
/// on to the order's result, REQUIREMENTSSUCCESS or REQUIREMENTSFAIL.
/// </summary>
public class PayoffRewardValidationState : PayoffState
{
	public override void OnBegin()
	{
		base.OnBegin();
		SpecialOrder specialOrder = RecipeManager.Instance.NewlyCompletedSpecialOrder;
		if (RecipeManager.Instance.CompletedSpecialOrder && specialOrder != null && !string.IsNullOrEmpty(specialOrder.RewardName))
		{
			Hashtable rewards = ConfigurationManager.Instance.GetObjectValue(RecipeManager.Instance.Recipe.RecipeName) as Hashtable;
			if (rewards != null)
			{
				foreach (DictionaryEntry reward in rewards)
				{
					if (specialOrder.RewardName.Equals(reward.Value))
					{
						RecipeManager.m_LastRewardEarned = reward.Key.ToString();
					}
				}
			}
			SaveManager.Instance.Save(GameConstants.LAST_REWARD_GAINED_ITEM_ID, specialOrder.RewardName);
		}
		StartEndPhase();
	}

	public override string GetNextStateId()
	{
		return RecipeManager.Instance.CompletedSpecialOrder ? ePayoffStateId.REQUIREMENTSSUCCESS_STATE : ePayoffStateId.REQUIREMENTSFAIL_STATE;
	}
}
