// Stand-in for the studio framework's TouchEvent: one finger's touch as TouchManager hands it to a touchable (screen position, time since the finger's last event, phase).
using UnityEngine;

public class TouchEvent
{
    // Position on screen, in pixels.
    public Vector2 position;

    // Seconds since this finger's previous event.
    public float deltaTime;

    public TouchPhase phase;

    public int fingerId;
}
