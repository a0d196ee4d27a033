/*
 * Decides what a scroll does when the finger lifts. Momentum starts after a press, or after a
 * scroll that stayed within the drag angle. Otherwise, if snapping is on and SnapSpeed is
 * positive, the list scrolls to the selected item's reference index. A plain scroll that reaches
 * neither case is finished at once. Every path then clears the drag-angle flag and notifies the
 * controller's observers.
 */
using UnityEngine;

/**
 * This class modifies the subnormal behaviour mentioned in MomentumScrollBehaviour regarding
 * the scrolling undesired snap effect by modifying the OnScrollTouchEnd.
 */
public class CustomMomentumScrollBehaviour : MomentumScrollBehaviour
{
    public CustomMomentumScrollBehaviour(ScrollItemController scrollItemController):base(scrollItemController)
    {
    }

    public override void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        // Because && binds tighter than ||, this reads as (scroll and within drag angle) or press,
        // so a press starts momentum whatever the flag holds.
        if (scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll &&
            m_IsWithinDragAngle || scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchPress)
        {
            StartScrollMomentum(scrollTouchCtrl);
        }
        else if (SnapSpeed > 0 && m_ScrollItemController.SnapItems)
        {
            ScrollTo(SnapSpeed, m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex], true);
        }
        else if (scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll)
        {
            OnScrollFinished();
        }
        // The flag is cleared on every exit so the next touch-end does not see a value left from
        // this gesture.
        m_IsWithinDragAngle = false;
        m_ScrollItemController.NotifyObservers(scrollTouchCtrl);
    }
}
