/// <summary>
/// An achievement of the reward system. Its reward is the customisation item it unlocks.
/// </summary>
public class Achievement
{
    /// <summary>
    /// The item an achievement gives (its tray item id) and the sprite collection of its icon.
    /// </summary>
    public struct sReward
    {
        public string m_RewardName;
        public string m_IconPath;

        public sReward(string rewardName, string iconPath)
        {
            m_RewardName = rewardName;
            m_IconPath = iconPath;
        }
    }
}
