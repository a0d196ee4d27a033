using UnityEngine;

public class CafeteriaEnterFromClassroomState : CafeteriaState
{    
    private const string SELECTION = "Selection";

    /// <summary>
    /// Begins this state
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        PlaySteps();

        // The end phase waits for the walk-in animation to finish, which leads to the zoom state.
        m_CafeteriaContext.NorleRiaAnimation.Play("WalkIn", StartEndPhase, null, null, 0f, WrapMode.Once);
    }

    /// <summary>
    /// Name of the next state. Mainly name change for readability.
    /// </summary>
    /// <returns> The next state Id </returns>
    public override string GetNextStateId()
    {
        return eCafeteriaStateId.ZOOM_STATE;
    }

    /// <summary>
    /// Ends this State
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();
        // Tells the zoom state to aim at the recipe card selection area.
        m_CafeteriaContext.Zoom = SELECTION;
    }

    /// <summary>
    /// Plays steps
    /// </summary>
    private void PlaySteps()
    {
        AudioManager.Instance.PlaySFX("Cafeteria/SELNEREN_INTRO_SFX_Footsteps");
    }
}
