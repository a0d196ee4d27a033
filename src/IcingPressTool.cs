/*
 * An icing tool that moves an object back and forth between unpressed and pressed transforms,
 * advancing the animation only while the touch moves.
 */
using UnityEngine;

public class IcingPressTool : IcingTool
{
    #region Members

    public GameObject m_ObjectToMove;
    public Transform m_PressedPosition;
    public Transform m_UnpressedPosition;

    public float m_AnimationPressSpeed = 1f;
    public float m_AnimationUnpressSpeed = 4f;
    protected float m_AnimationRatio = 0;

    protected bool m_Pressing = true;
    #endregion

    public override void OnTouchMoved(TouchEvent evt)
    {
        base.OnTouchMoved(evt);

        PlayAnimation();
    }
    protected virtual void PlayAnimation()
    {
        if (m_Pressing)
        {
            // The ratio ping-pongs: it rises at press speed until it reaches 1, then falls at
            // unpress speed down to 0. With the defaults, a press takes 1 s of movement and a
            // release takes 0.25 s.
            m_AnimationRatio += m_AnimationPressSpeed * Time.deltaTime;
            if (m_AnimationRatio >= 1)
            {
                m_Pressing = false;
            }
        }
        else
        {
            m_AnimationRatio -= m_AnimationUnpressSpeed * Time.deltaTime;
            if (m_AnimationRatio <= 0)
            {
                m_Pressing = true;
            }
        }

        // The ratio can step slightly past 0 or 1 for one frame, and Lerp clamps it. The object
        // moves only when all three references are set.
        if (m_ObjectToMove != null && m_UnpressedPosition != null && m_PressedPosition != null)
            m_ObjectToMove.transform.position = Vector3.Lerp(m_UnpressedPosition.position, m_PressedPosition.position, m_AnimationRatio);

    }
}
