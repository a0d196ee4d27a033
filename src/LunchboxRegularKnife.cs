using UnityEngine;

/// <summary>
/// Class for the added sound in the slicing state of a regular knife
/// </summary>
public class LunchboxRegularKnife : RegularKnife
{

    protected override void Update()
    {
        base.Update();

        // Stops the slicing sound on the first frame the knife is no longer slicing, since moving
        // the tool only starts it.
        if (!m_IsSlicing && m_IsPlayingSLicingSFX)
            StopSlicingSFX();
    }

    protected override void OnToolMoved()
    {
        base.OnToolMoved();
        PlaySlicingSFX();
    }

}
