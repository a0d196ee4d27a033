using UnityEngine;

/// <summary>
/// ScoringTest. Class that parametrizes the Blender Blade animation.
/// Note: since it is a scoring test we won't add unity doc for it.
/// </summary>
public class BlenderBladeAnimator : MonoBehaviour
{
    [SerializeField] private Animation m_BlenderBladeAnimation;
    [SerializeField] private string m_BlenderBladeStartAnimation = string.Empty;
    [SerializeField] private string m_BlenderBladeEndAnimation = string.Empty;
    /// <summary>
    /// Called when button is pressed
    /// </summary>
    public void OnStartBlenderBladeAnimation()
    {
        // The clip name comes from serialized data, and the start and end clip names are both
        // empty by default.
        m_BlenderBladeAnimation.Play(m_BlenderBladeStartAnimation);
    }

    /// <summary>
    /// Called when button is released
    /// </summary>
    public void OnStopBlenderBladeAnimation()
    {
        m_BlenderBladeAnimation.Play(m_BlenderBladeEndAnimation);
    }
}
