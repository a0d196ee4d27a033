/*
 * Holds one reward's name, category and icon path plus an unlocked flag persisted through
 * SaveManager under a key built from the reward name. The constructor reads the saved flag with
 * false as default, Unlock writes it back and sets the field, and TemporaryUnlock changes only
 * memory, so a later instance reloads the saved value.
 */
using UnityEngine;

public class DynamicOrderReward
{
    /// <summary>
    /// Example: reward name Cake gives key REWARD_Cake, so rewards sharing a name share one saved
    /// flag.
    /// </summary>
    private const string REWARD_SAVE_KEY = "REWARD_{0}";

    protected string   m_RewardName;
    protected string   m_RewardCategory;
    protected string   m_IconPath;
    protected bool     m_IsUnlocked;

    public DynamicOrderReward(string rewardName, string rewardCategory, string iconPath)
    {
        m_RewardName = rewardName;
        m_RewardCategory = rewardCategory;
        m_IconPath = iconPath;

        m_IsUnlocked = SaveManager.Instance.Load(string.Format(REWARD_SAVE_KEY, rewardName ), false);

        return;
    }

    public string RewardName
    {
        get { return m_RewardName; }
    }

    public string RewardCategory
    {
        get { return m_RewardCategory; }
    }

    public string IconPath
    {
        get { return m_IconPath; }
    }

    public bool IsUnlocked
    {
        get { return m_IsUnlocked; }
    }

    public void Unlock(bool unlock = true)
    {
        SaveManager.Instance.Save(string.Format(REWARD_SAVE_KEY, m_RewardName), unlock);
        m_IsUnlocked = unlock;
        return;            
    }

    public void TemporaryUnlock()
    {
        m_IsUnlocked = true;
    }
}
