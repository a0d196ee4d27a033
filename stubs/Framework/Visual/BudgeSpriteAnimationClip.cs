// Stand-in for the studio framework's sprite animation clip: named frames (sprite names) played at a frame rate, once or looping.
using System;
using System.Collections.Generic;

[Serializable]
public class BudgeSpriteAnimationClip
{
    public string ClipName;
    public List<string> Frames = new List<string>();
    public float FramesPerSecond = 30f;
    public bool Loop;
}
