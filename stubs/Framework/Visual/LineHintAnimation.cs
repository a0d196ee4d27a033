// Stand-in for the studio framework's LineHintAnimation: a hint whose pointer travels a straight line, pass after pass.
using UnityEngine;

public class LineHintAnimation : HintAnimation
{
    /// <summary>The moving pointer (this object when not set).</summary>
    public Transform m_Pointer;
    public Vector3 m_StartPosition;
    public Vector3 m_EndPosition;

    protected override void UpdateAnimation()
    {
        Transform pointer = m_Pointer != null ? m_Pointer : transform;
        pointer.localPosition = Vector3.Lerp(m_StartPosition, m_EndPosition, Progress);
        base.UpdateAnimation();
    }
}
