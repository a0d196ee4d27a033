// Stand-in for the studio framework's OffSetUIButton: a UIButton whose visuals (its children) shift by an offset while it is pressed.
using UnityEngine;

public class OffSetUIButton : UIButton
{
    public Vector3 m_PressedOffset = new Vector3(0f, -4f, 0f);

    private bool m_IsOffset;

    public override bool OnTouchBegan(TouchEvent evt)
    {
        bool claimed = base.OnTouchBegan(evt);
        SetOffset(m_State == ButtonComponent.ButtonState.Pressed);
        return claimed;
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        base.OnTouchMoved(evt);
        SetOffset(m_State == ButtonComponent.ButtonState.Pressed);
    }

    public override void OnTouchEnded(TouchEvent evt)
    {
        SetOffset(false);
        base.OnTouchEnded(evt);
    }

    private void SetOffset(bool offset)
    {
        if (offset == m_IsOffset)
        {
            return;
        }
        m_IsOffset = offset;
        Vector3 shift = offset ? m_PressedOffset : -m_PressedOffset;
        foreach (Transform child in transform)
        {
            child.localPosition += shift;
        }
    }
}
