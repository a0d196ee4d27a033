// Stand-in for the studio framework's OneSlideScrollBehaviour: a ScrollBehaviour that moves the list by one item per swipe and selects it.
using UnityEngine;

public class OneSlideScrollBehaviour : ScrollBehaviour
{
    // Share of the item spacing the finger must move for a swipe.
    public float m_SwipeRatio = 0.2f;

    public OneSlideScrollBehaviour(ScrollItemController scrollItemController) : base(scrollItemController)
    {
    }

    public override void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        if (scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll && m_ScrollItemController.ItemContainers.Count > 0)
        {
            int index = m_ScrollItemController.SelectedIndex;
            float threshold = m_ScrollItemController.m_Spacing * m_SwipeRatio;
            // A finger moving forward along the list brings the previous item.
            if (scrollTouchCtrl.Distance < -threshold)
            {
                index++;
            }
            else if (scrollTouchCtrl.Distance > threshold)
            {
                index--;
            }
            index = Mathf.Clamp(index, 0, m_ScrollItemController.ItemContainers.Count - 1);
            m_ScrollItemController.SelectedIndex = index;
            ScrollTo(m_ScrollItemController.ScrollVelocity, m_ScrollItemController.ScrollItemReferenceIndex[index], true);
        }
        m_ScrollItemController.NotifyObservers(scrollTouchCtrl);
    }
}
