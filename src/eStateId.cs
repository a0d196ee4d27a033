/// <summary>
/// Display state of a step screen, from closed through opening and opened to closing.
/// </summary>
public enum eStateId
{
    CLOSED,
    OPENING,
    OPENED,
    CLOSING
}
