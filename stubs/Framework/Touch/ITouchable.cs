// Stand-in for the studio framework's ITouchable: what TouchManager dispatches a finger's touches to.
public interface ITouchable
{
    // Returns true to claim the touch; the claimer then gets that finger's moves and its end.
    bool OnTouchBegan(TouchEvent evt);

    void OnTouchMoved(TouchEvent evt);

    // Also called, with phase Canceled, when TouchManager.CancelAllTouches ends a claimed touch.
    void OnTouchEnded(TouchEvent evt);
}
