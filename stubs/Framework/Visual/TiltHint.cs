// Stand-in for the studio framework's TiltHint: a hint that rocks its object back and forth by a tilt angle, pass after pass (the pouring hint).
using UnityEngine;

public class TiltHint : HintAnimation
{
    public float m_TiltAngle = 30f;

    protected override void UpdateAnimation()
    {
        transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(Progress * 2f * Mathf.PI) * m_TiltAngle);
        base.UpdateAnimation();
    }
}
