/*
 * Shows the blender in its finished mix pose, both on Start and on each Reset, by playing the end
 * clip and jumping to its end.
 */
using UnityEngine;

public class SpoonBowlBlender : SpoonBowl
{
    [SerializeField]
    protected Animation m_Animation;

    [SerializeField]
    protected string m_EndAnimationName = END_ANIMATION_NAME;

    /// <summary>
    /// Default clip name, which the serialized m_EndAnimationName can override.
    /// </summary>
    protected const string END_ANIMATION_NAME = "mix_end";

    protected virtual void Start()
    {
        Reset();
    }

    public override void Reset()
    {
        base.Reset();

        if(m_Animation != null && m_Animation[m_EndAnimationName] != null)
        {
            m_Animation.Play(m_EndAnimationName);
            // Setting the time to the clip length jumps straight to its final frame instead of
            // playing it through.
            m_Animation[m_EndAnimationName].time = m_Animation[m_EndAnimationName].length;
        }
    }
}
