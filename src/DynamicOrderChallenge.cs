using UnityEngine;

public class DynamicOrderChallenge
{
    private const string DYNAMIC_CHALLENGE_IS_LOCKED_KEY = "DYNAMIC_ORDER_{0}_CHALLENGE_{1}";

    protected int m_ChallengeLevel = 0;
    protected int m_LockedItems = 0;
    protected bool m_IsComplete = false;
    protected string m_RecipeName;
    protected string m_Friend;
    protected string m_Reward;
    protected int m_Items = 1;

    /// <summary>
    /// Normal Constructor.
    /// </summary>
    /// <param name="recipeName">name of the recipe the challenge belongs to</param>
    /// <param name="challengeLevel">current Challenge level</param>
    /// <param name="numberOfItems">number of items in dynamic order</param>
    /// <param name="numberOfLockedItems">number of locked items in the order</param>
    /// <param name="friend">the friend giving the order</param>
    /// <param name="reward">the reward to be recieved upon completion</param>
    public DynamicOrderChallenge(string recipeName, int challengeLevel, int numberOfItems, int numberOfLockedItems, string friend, string reward)
    {
        m_RecipeName = recipeName;
        m_ChallengeLevel = challengeLevel;
        m_Items = numberOfItems;
        m_LockedItems = numberOfLockedItems;
        m_Friend = friend;
        m_Reward = reward;

        // Completion is read from saved data with the key built from recipe and level, and
        // defaults to false.
        m_IsComplete = SaveManager.Instance.Load(GetSaveString(), false);
    }

    public bool IsComplete
    {
        get
        {
            return m_IsComplete;
        }
        set
        {
            // Each set writes the value to save data straight away.
            m_IsComplete = value;
            SaveManager.Instance.Save(GetSaveString(), m_IsComplete);
        }
    }

    public int ItemCount
    {
        get
        {
            return m_Items;
        }
    }

    public int LockedItemCount
    {
        get
        {
            return m_LockedItems;
        }
    }

    public string Friend
    {
        get
        {
            return m_Friend;
        }
    }

    public string Reward
    {
        get
        {
            return m_Reward;
        }
    }

    public int Level
    {
        get
        {
            return m_ChallengeLevel;
        }
    }

    private string GetSaveString()
    {
        return string.Format(DYNAMIC_CHALLENGE_IS_LOCKED_KEY, m_RecipeName, m_ChallengeLevel.ToString());
    }
}
