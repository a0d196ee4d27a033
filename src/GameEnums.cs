/*
 * Holds the food and reward enums; the MonoBehaviour base adds nothing they use.
 */
using UnityEngine;

public class GameEnums : MonoBehaviour
{
    public enum eFood
    {
        SANDWICH,
        SOUP,
        CUPCAKE,
        KEBABS
    }

    public enum eReward
    {
        REWARD1,
        REWARD2,
        REWARD3,
        REWARD4,
        REWARD5
    };
}
