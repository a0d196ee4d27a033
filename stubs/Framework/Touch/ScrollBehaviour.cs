// Stand-in for the studio framework's ScrollBehaviour: how a ScrollItemController scrolls: it follows the finger, and animates ScrollTo moves.
using UnityEngine;

public class ScrollBehaviour
{
    protected ScrollItemController m_ScrollItemController;

    private bool m_IsScrollingTo;
    private float m_TargetPosition;
    private float m_Speed;
    private bool m_NotifyOnArrival;

    public ScrollBehaviour(ScrollItemController scrollItemController)
    {
        Initialize(scrollItemController);
    }

    public virtual void Initialize(ScrollItemController scrollItemController)
    {
        m_ScrollItemController = scrollItemController;
    }

    public virtual void OnScrollTouchBegin(ScrollTouchController scrollTouchCtrl)
    {
        StopScrolling();
    }

    // delta: the finger's move along the list, in list units.
    public virtual void OnScrollTouchMove(ScrollTouchController scrollTouchCtrl, float delta)
    {
        m_ScrollItemController.ScrollPosition -= delta;
    }

    public virtual void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        if (scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll)
        {
            OnScrollFinished();
        }
        m_ScrollItemController.NotifyObservers(scrollTouchCtrl);
    }

    // Moves the list to a scroll position at this speed (list units per second; 0 or less: at once).
    public void ScrollTo(float speed, float position, bool notifyOnArrival)
    {
        StopScrolling();
        m_TargetPosition = position;
        m_Speed = speed;
        m_NotifyOnArrival = notifyOnArrival;
        m_IsScrollingTo = true;
        if (speed <= 0f)
        {
            Arrive();
        }
    }

    public virtual void StopScrolling()
    {
        m_IsScrollingTo = false;
    }

    // Called by the list each frame.
    public virtual void Update(float deltaTime)
    {
        if (!m_IsScrollingTo)
        {
            return;
        }
        float position = Mathf.MoveTowards(m_ScrollItemController.ScrollPosition, m_TargetPosition, m_Speed * deltaTime);
        m_ScrollItemController.ScrollPosition = position;
        if (Mathf.Approximately(m_ScrollItemController.ScrollPosition, Mathf.Clamp(m_TargetPosition, m_ScrollItemController.MinScrollPosition, m_ScrollItemController.MaxScrollPosition)))
        {
            Arrive();
        }
    }

    public void OnScrollFinished()
    {
        m_ScrollItemController.OnScrollFinished();
    }

    private void Arrive()
    {
        m_ScrollItemController.ScrollPosition = m_TargetPosition;
        m_IsScrollingTo = false;
        if (m_NotifyOnArrival)
        {
            OnScrollFinished();
        }
    }
}
