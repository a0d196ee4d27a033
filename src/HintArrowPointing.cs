using UnityEngine;

/// <summary>
/// Tutorial arrow of the conventional oven that points at a mark of the baking timer dial.
/// The dial marks are named by their value, so an angle converts to and from its number.
/// </summary>
public class HintArrowPointing : MonoBehaviour
{
    public enum BakingTimerAngle
    {
        NONE = 0,
        FIFTEEN_DEGREES = 15,
        THIRTY_DEGREES = 30,
        FORTYFIVE_DEGREES = 45,
        SIXTY_DEGREES = 60
    }
}
