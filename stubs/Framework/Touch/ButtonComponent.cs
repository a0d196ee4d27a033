// Stand-in for the studio framework's ButtonComponent: the states and events a button reports to its observers.
public class ButtonComponent
{
    // Up and Pressed are a button's states, reported when it changes to them; the Button* values are
    // the events of a press. A UIButton reports, in order: Pressed and ButtonDown when a touch begins on
    // it; then Up and ButtonFire when the touch ends on it, or Up and ButtonCancel when the finger
    // leaves it or the touch is cancelled. ButtonUp (a release without a fire) is not reported by it.
    public enum ButtonState
    {
        Up,
        Pressed,
        ButtonDown,
        ButtonUp,
        ButtonFire,
        ButtonCancel
    }
}
