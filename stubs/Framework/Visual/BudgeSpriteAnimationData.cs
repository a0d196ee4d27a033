// Stand-in for the studio framework's sprite animation data: the clips a BudgeAnimatedSprite can play.
using System;
using System.Collections.Generic;

[Serializable]
public class BudgeSpriteAnimationData
{
    public List<BudgeSpriteAnimationClip> AnimationClips = new List<BudgeSpriteAnimationClip>();

    /// <summary>Index of the clip of that name, or -1.</summary>
    public int GetClipIdByName(string clipName)
    {
        for (int i = 0; i < AnimationClips.Count; i++)
        {
            if (AnimationClips[i] != null && AnimationClips[i].ClipName == clipName)
            {
                return i;
            }
        }
        return -1;
    }
}
