// Stand-in for the studio framework's MomentumScrollBehaviour: a ScrollBehaviour that keeps the list moving after the finger leaves and slows it down, then snaps it to the nearest item when the list snaps.
using UnityEngine;

public class MomentumScrollBehaviour : ScrollBehaviour
{
    // List units per second lost each second.
    public float m_Deceleration = 3000f;

    // The drag counts for momentum only along the list, within this angle (degrees) of its axis.
    public float m_DragAngle = 45f;

    protected bool m_IsWithinDragAngle;

    private float m_SnapSpeed = -1f;
    private float m_Velocity;
    private bool m_HasMomentum;

    public MomentumScrollBehaviour(ScrollItemController scrollItemController) : base(scrollItemController)
    {
    }

    // Speed of the snap to the nearest item; the list's scroll speed unless set.
    public float SnapSpeed
    {
        get { return m_SnapSpeed >= 0f ? m_SnapSpeed : m_ScrollItemController.ScrollVelocity; }
        set { m_SnapSpeed = value; }
    }

    public override void OnScrollTouchBegin(ScrollTouchController scrollTouchCtrl)
    {
        base.OnScrollTouchBegin(scrollTouchCtrl);
        m_IsWithinDragAngle = false;
    }

    public override void OnScrollTouchMove(ScrollTouchController scrollTouchCtrl, float delta)
    {
        base.OnScrollTouchMove(scrollTouchCtrl, delta);
        float angle = Mathf.Atan2(Mathf.Abs(scrollTouchCtrl.CrossDistance), Mathf.Abs(scrollTouchCtrl.Distance)) * Mathf.Rad2Deg;
        m_IsWithinDragAngle = angle <= m_DragAngle;
    }

    public override void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        if (scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll && m_IsWithinDragAngle
            || scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchPress)
        {
            StartScrollMomentum(scrollTouchCtrl);
        }
        else if (SnapSpeed > 0 && m_ScrollItemController.SnapItems)
        {
            ScrollTo(SnapSpeed, m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex], true);
        }
        else
        {
            OnScrollFinished();
        }
        m_IsWithinDragAngle = false;
        m_ScrollItemController.NotifyObservers(scrollTouchCtrl);
    }

    public void StartScrollMomentum(ScrollTouchController scrollTouchCtrl)
    {
        StopScrolling();
        m_Velocity = scrollTouchCtrl.Velocity;
        m_HasMomentum = true;
    }

    public override void StopScrolling()
    {
        base.StopScrolling();
        m_HasMomentum = false;
    }

    public override void Update(float deltaTime)
    {
        if (!m_HasMomentum)
        {
            base.Update(deltaTime);
            return;
        }
        float before = m_ScrollItemController.ScrollPosition;
        m_ScrollItemController.ScrollPosition = before + m_Velocity * deltaTime;
        m_Velocity = Mathf.MoveTowards(m_Velocity, 0f, m_Deceleration * deltaTime);
        bool blocked = Mathf.Approximately(m_ScrollItemController.ScrollPosition, before);
        if (m_Velocity == 0f || blocked)
        {
            m_HasMomentum = false;
            if (m_ScrollItemController.SnapItems && m_ScrollItemController.ItemContainers.Count > 0)
            {
                int nearest = m_ScrollItemController.NearestIndex(m_ScrollItemController.ScrollPosition);
                ScrollTo(SnapSpeed, m_ScrollItemController.ScrollItemReferenceIndex[nearest], true);
            }
            else
            {
                OnScrollFinished();
            }
        }
    }
}
