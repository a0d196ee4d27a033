/*
 * Plays a named Animation clip on an anchor the first time a transfer starts there, having stopped
 * the animation on Awake so it does not run earlier.
 */
using UnityEngine;
public class SpoonTransferAnchorAnimation : SpoonTransferAnchor
{
    public string m_AnimationName;
    public Animation m_Animation;
    protected bool m_AnimationPlayed;
    protected virtual void Awake()
    {
        if (this.m_Animation != null)
        {
            this.m_Animation.Stop();
        }
    }

    public override void OnTransferStarted()
    {
        base.OnTransferStarted();
        // All four checks must pass. The flag is set before playing, so the clip plays at most
        // once for this component, even across transfers.
        if (this.m_Animation != null && this.m_Animation.GetClip(this.m_AnimationName) != null && !this.m_Animation.isPlaying && !this.m_AnimationPlayed)
        {
            this.m_AnimationPlayed = true;
            this.m_Animation.Play(this.m_AnimationName);
        }
    }

    public override void OnTransferCompleted()
    {
        base.OnTransferCompleted();
    }
}
