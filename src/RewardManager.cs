/// <summary>
/// Rewards and unlocks of the customisation items. The achievements are the rewards of the
/// dynamic orders (XML/Recipes/DynamicOrders: Rewards/Category@name,iconPath/Reward@name, named
/// after the item they unlock); an earned one is saved through SaveManager ("REWARD_" + name) by
/// DynamicOrderReward. An item no achievement gives is a default item, there from the start; an
/// achievement item stays locked until it is earned.
/// </summary>
public static class RewardManager
{
    public static bool IsAchievement(string itemId)
    {
        return GetAchievementReward(itemId) != null;
    }

    /// <summary>
    /// True once the achievement has been earned; false for an unknown name.
    /// </summary>
    public static bool IsAchievementComplete(string achievementName)
    {
        DynamicOrderReward reward = GetAchievementReward(achievementName);
        return reward != null && reward.IsUnlocked;
    }

    public static bool IsDefaultItem(string itemId)
    {
        return !string.IsNullOrEmpty(itemId) && !IsAchievement(itemId);
    }

    /// <summary>
    /// The reward of the achievement; empty fields for an unknown name.
    /// </summary>
    public static Achievement.sReward GetReward(string achievementName)
    {
        DynamicOrderReward reward = GetAchievementReward(achievementName);
        if (reward == null)
        {
            return new Achievement.sReward(string.Empty, string.Empty);
        }
        return new Achievement.sReward(reward.RewardName, reward.IconPath);
    }

    /// <summary>
    /// The reward category ("SHAPES", "BACKGROUND", "STICKERS", "DRAWING"); null for an unknown
    /// name.
    /// </summary>
    public static string GetCategory(string achievementName)
    {
        DynamicOrderReward reward = GetAchievementReward(achievementName);
        return reward != null ? reward.RewardCategory : null;
    }

    private static DynamicOrderReward GetAchievementReward(string achievementName)
    {
        if (string.IsNullOrEmpty(achievementName))
        {
            return null;
        }
        return DynamicOrderManager.Instance.GetRewardInfo(achievementName);
    }
}
