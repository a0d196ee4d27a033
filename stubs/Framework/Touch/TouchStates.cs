// Stand-in for the studio framework's ChocolateChip touch states: where an item container's touch is (TouchStates) and what it turned out to be (TouchSubStates).
namespace ChocolateChip
{
    public enum TouchStates
    {
        TouchNone,
        TouchStart,
        TouchMove,
        TouchEnd
    }

    public enum TouchSubStates
    {
        // Not decided yet: the finger has not moved past the drag tolerance.
        TouchNone,
        // Released without moving past the tolerance.
        TouchTap,
        // Moved out of the tray: the item is dragged.
        TouchDrag,
        // Moved along the tray: the tray is scrolled.
        TouchScroll
    }
}
