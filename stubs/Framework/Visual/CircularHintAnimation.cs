// Stand-in for the studio framework's CircularHintAnimation: a hint whose pointer goes round a circle once a pass (the cranking hint).
using UnityEngine;

public class CircularHintAnimation : HintAnimation
{
    /// <summary>The moving pointer (this object's first child when not set).</summary>
    public Transform m_Pointer;
    public float m_Radius = 1f;
    public bool m_Clockwise = true;

    protected override void UpdateAnimation()
    {
        Transform pointer = m_Pointer;
        if (pointer == null && transform.childCount > 0)
        {
            pointer = transform.GetChild(0);
        }
        if (pointer != null)
        {
            float angle = Progress * 2f * Mathf.PI * (m_Clockwise ? -1f : 1f);
            pointer.localPosition = new Vector3(Mathf.Cos(angle) * m_Radius, Mathf.Sin(angle) * m_Radius, pointer.localPosition.z);
        }
        base.UpdateAnimation();
    }
}
