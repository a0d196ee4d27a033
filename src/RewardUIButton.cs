/*
 * Button with main and highlight sprites that carries a reward name, kept in a protected field
 * behind a plain property.
 */
using UnityEngine;

public class RewardUIButton : UIButton
{
    public BudgeSprite m_MainSprite;
    public BudgeSprite m_Highlight;
    protected string m_RewardName;

    public string RewardName
    {
        get
        {
            return this.m_RewardName;
        }
        set
        {
            this.m_RewardName = value;
        }
    }
}
