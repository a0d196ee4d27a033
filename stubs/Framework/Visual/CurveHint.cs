// Stand-in for the studio framework's CurveHint: a hint whose pointer travels a curve (start, control, end points), pass after pass.
using UnityEngine;

public class CurveHint : HintAnimation
{
    /// <summary>The moving pointer (this object when not set).</summary>
    public Transform m_Pointer;
    public Vector3 m_StartPosition;
    public Vector3 m_ControlPosition;
    public Vector3 m_EndPosition;

    protected override void UpdateAnimation()
    {
        Transform pointer = m_Pointer != null ? m_Pointer : transform;
        float t = Progress;
        float u = 1f - t;
        pointer.localPosition = m_StartPosition * (u * u) + m_ControlPosition * (2f * u * t) + m_EndPosition * (t * t);
        base.UpdateAnimation();
    }
}
