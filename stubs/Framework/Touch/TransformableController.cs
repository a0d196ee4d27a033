// Stand-in for the studio framework's TransformableController: an object moved with one finger and pinched (scaled and turned) with two, within scale limits, that tells its observers when a touch starts, moves and ends.
using System.Collections.Generic;
using UnityEngine;

public class TransformableController : Subject, ITouchable
{
    public enum TouchStates
    {
        TouchStart,
        TouchMove,
        TouchEnd
    }

    // Scale limits, as ratios of the scale the object had when it started.
    public float m_MinScaleRatio = 0.5f;
    public float m_MaxScaleRatio = 2f;

    // A disabled controller claims no touch.
    public bool m_IsEnabled = true;

    public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;

    private TouchableComponent m_TouchableComponent;
    private Vector3 m_InitialScale = Vector3.one;
    private readonly List<int> m_Fingers = new List<int>();
    private readonly Dictionary<int, Vector3> m_Touches = new Dictionary<int, Vector3>();

    protected void Start()
    {
        m_InitialScale = transform.localScale;
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = true;
    }

    protected override void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
        base.OnDestroy();
    }

    // Forgets the touches in progress: their moves and ends are ignored.
    public void ClearTouches()
    {
        m_Fingers.Clear();
        m_Touches.Clear();
    }

    public bool OnTouchBegan(TouchEvent evt)
    {
        if (!m_IsEnabled || m_Fingers.Count >= 2)
        {
            return false;
        }
        m_Fingers.Add(evt.fingerId);
        m_Touches[evt.fingerId] = TouchManager.ScreenToWorld(evt.position);
        if (m_Fingers.Count == 1)
        {
            NotifyObservers(TouchStates.TouchStart);
        }
        return true;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        if (!m_Touches.ContainsKey(evt.fingerId))
        {
            return;
        }
        Vector3 position = TouchManager.ScreenToWorld(evt.position);
        if (m_Fingers.Count == 1)
        {
            Vector3 delta = position - m_Touches[evt.fingerId];
            transform.position += new Vector3(delta.x, delta.y, 0f);
            m_Touches[evt.fingerId] = position;
        }
        else
        {
            int other = m_Fingers[0] == evt.fingerId ? m_Fingers[1] : m_Fingers[0];
            Vector3 pivot = m_Touches[other];
            Vector3 before = m_Touches[evt.fingerId] - pivot;
            Vector3 after = position - pivot;
            m_Touches[evt.fingerId] = position;
            if (before.magnitude > 0f && after.magnitude > 0f)
            {
                Pinch(pivot, after.magnitude / before.magnitude, Mathf.Atan2(after.y, after.x) - Mathf.Atan2(before.y, before.x));
            }
        }
        NotifyObservers(TouchStates.TouchMove);
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        if (!m_Touches.ContainsKey(evt.fingerId))
        {
            return;
        }
        m_Touches.Remove(evt.fingerId);
        m_Fingers.Remove(evt.fingerId);
        if (m_Fingers.Count == 0)
        {
            NotifyObservers(TouchStates.TouchEnd);
        }
    }

    // Scales by ratio (within the limits) and turns by angle (radians) about the pivot.
    private void Pinch(Vector3 pivot, float ratio, float angle)
    {
        Vector3 scale = transform.localScale;
        float current = m_InitialScale.x != 0f ? scale.x / m_InitialScale.x : 1f;
        float target = Mathf.Clamp(current * ratio, m_MinScaleRatio, m_MaxScaleRatio);
        float applied = current != 0f ? target / current : 1f;
        transform.localScale = new Vector3(scale.x * applied, scale.y * applied, scale.z);

        float degrees = angle * Mathf.Rad2Deg;
        Vector3 offset = transform.position - pivot;
        offset = Quaternion.Euler(0f, 0f, degrees) * new Vector3(offset.x * applied, offset.y * applied, offset.z);
        transform.position = pivot + offset;
        transform.Rotate(0f, 0f, degrees);
    }
}
