// Stand-in for the studio framework's BudgeAnimatedSprite: a BudgeSprite that plays frame clips on the engine's time and reports their end.
using System;
using UnityEngine;

public class BudgeAnimatedSprite : BudgeSprite
{
    public BudgeSpriteAnimationData AnimationData = new BudgeSpriteAnimationData();

    /// <summary>Raised with the sprite and the clip id when a clip that does not loop reaches its last frame.</summary>
    public Action<BudgeAnimatedSprite, int> m_AnimationCompleteDelegate;

    private int m_ClipId = -1;
    private float m_ClipTime;
    private int m_Frame = -1;
    private bool m_Loop;
    private bool m_IsPlaying;

    public bool IsPlaying
    {
        get { return m_IsPlaying; }
    }

    /// <summary>Plays the clip from its first frame; it loops when <paramref name="loop"/> is set or the clip itself loops.</summary>
    public void Play(int clipId, bool loop)
    {
        if (AnimationData == null || clipId < 0 || clipId >= AnimationData.AnimationClips.Count)
        {
            Debug.LogWarning("No sprite animation clip " + clipId + " on " + name);
            return;
        }
        m_ClipId = clipId;
        m_ClipTime = 0f;
        m_Frame = -1;
        m_Loop = loop || AnimationData.AnimationClips[clipId].Loop;
        m_IsPlaying = true;
        ShowFrame(0);
    }

    public void Play(string clipName, bool loop)
    {
        Play(AnimationData != null ? AnimationData.GetClipIdByName(clipName) : -1, loop);
    }

    /// <summary>Stops on the frame shown, without raising the end callback.</summary>
    public void Stop()
    {
        m_IsPlaying = false;
    }

    private void Update()
    {
        if (!m_IsPlaying)
        {
            return;
        }
        BudgeSpriteAnimationClip clip = AnimationData.AnimationClips[m_ClipId];
        int frameCount = clip.Frames.Count;
        m_ClipTime += Time.deltaTime;
        int frame = clip.FramesPerSecond > 0f ? (int)(m_ClipTime * clip.FramesPerSecond) : frameCount;
        if (frame >= frameCount)
        {
            if (m_Loop && frameCount > 0)
            {
                frame %= frameCount;
            }
            else
            {
                ShowFrame(frameCount - 1);
                m_IsPlaying = false;
                if (m_AnimationCompleteDelegate != null)
                {
                    m_AnimationCompleteDelegate(this, m_ClipId);
                }
                return;
            }
        }
        ShowFrame(frame);
    }

    private void ShowFrame(int frame)
    {
        BudgeSpriteAnimationClip clip = AnimationData.AnimationClips[m_ClipId];
        if (frame == m_Frame || frame < 0 || frame >= clip.Frames.Count)
        {
            return;
        }
        m_Frame = frame;
        SwitchSprite(clip.Frames[frame]);
    }
}
