using UnityEngine;

public class CafeteriaRequirementRevealState : CafeteriaState
{
    /// <summary>
    /// Begins this state
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        DisplayChallenge();
        // The bubble is shown instantly and the state ends in the same call, moving on to the
        // empty state.
        StartEndPhase(null);
    }

    /// <summary>
    /// Name of the next state. Mainly name change for readability.
    /// </summary>
    /// <returns> The next state Id </returns>
    public override string GetNextStateId()
    {
        return eCafeteriaStateId.EMPTY_STATE;
    }

    /// <summary>
    /// Displays the Challenge instantly
    /// </summary>
    private void DisplayChallenge()
    {
        AudioManager.Instance.PlaySFX("Cafeteria/SELNEREN_WishBubble_Pop");
        m_CafeteriaContext.ToughtBubble.gameObject.SetActive(true);
    }
}
