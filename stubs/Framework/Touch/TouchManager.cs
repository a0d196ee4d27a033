// Stand-in for the studio framework's TouchManager: each frame reads Input's touches, hit-tests the registered touchables through the main camera and dispatches began/moved/ended to them.
using System.Collections.Generic;
using UnityEngine;

public class TouchManager : ManagerSingleton<TouchManager>
{
    // In registration order; the offer order is worked out per touch.
    private readonly List<TouchHandler> m_Handlers = new List<TouchHandler>();

    // For each finger down, the handlers that claimed its touch, in claim order.
    private readonly Dictionary<int, List<TouchHandler>> m_Claims = new Dictionary<int, List<TouchHandler>>();

    public void AddHandler(TouchHandler handler)
    {
        if (handler != null && !m_Handlers.Contains(handler))
        {
            m_Handlers.Add(handler);
        }
    }

    // The handler gets nothing more, not even the end of a touch it holds.
    public void RemoveHandler(TouchHandler handler)
    {
        m_Handlers.Remove(handler);
        foreach (List<TouchHandler> claimants in m_Claims.Values)
        {
            claimants.Remove(handler);
        }
    }

    // Ends every touch in progress: each claimer gets OnTouchEnded with phase Canceled, and the rest of
    // those fingers' touches is ignored.
    public void CancelAllTouches()
    {
        List<KeyValuePair<int, List<TouchHandler>>> claims = new List<KeyValuePair<int, List<TouchHandler>>>(m_Claims);
        m_Claims.Clear();
        foreach (KeyValuePair<int, List<TouchHandler>> claim in claims)
        {
            TouchEvent evt = new TouchEvent();
            evt.fingerId = claim.Key;
            evt.phase = TouchPhase.Canceled;
            evt.position = Input.mousePosition;
            foreach (TouchHandler handler in claim.Value)
            {
                if (handler.Component.IsAlive)
                {
                    handler.Component.Touchable.OnTouchEnded(evt);
                }
            }
        }
    }

    protected void Update()
    {
        m_Handlers.RemoveAll(h => !h.Component.IsAlive);
        foreach (Touch touch in Input.touches)
        {
            TouchEvent evt = new TouchEvent();
            evt.fingerId = touch.fingerId;
            evt.position = touch.position;
            evt.deltaTime = touch.deltaTime;
            evt.phase = touch.phase;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    Began(evt);
                    break;
                case TouchPhase.Moved:
                    Moved(evt);
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    Ended(evt);
                    break;
            }
        }
    }

    private void Began(TouchEvent evt)
    {
        if (m_Claims.ContainsKey(evt.fingerId))
        {
            // A new touch of a finger whose end was never seen: the old one ends first.
            TouchEvent endEvt = new TouchEvent();
            endEvt.fingerId = evt.fingerId;
            endEvt.position = evt.position;
            endEvt.phase = TouchPhase.Canceled;
            Ended(endEvt);
        }

        Vector3 worldPoint = ScreenToWorld(evt.position);

        // Offer order: higher priority first, then the nearer hit (smaller z), then registration order.
        List<KeyValuePair<TouchHandler, float>> hits = new List<KeyValuePair<TouchHandler, float>>();
        foreach (TouchHandler handler in m_Handlers)
        {
            float depth;
            if (handler.Component.IsTouchable && handler.Component.HitTest(worldPoint, out depth))
            {
                hits.Add(new KeyValuePair<TouchHandler, float>(handler, depth));
            }
        }
        List<KeyValuePair<TouchHandler, float>> ordered = new List<KeyValuePair<TouchHandler, float>>();
        foreach (KeyValuePair<TouchHandler, float> hit in hits)
        {
            int index = 0;
            while (index < ordered.Count && !Before(hit, ordered[index]))
            {
                index++;
            }
            ordered.Insert(index, hit);
        }

        List<TouchHandler> claimants = new List<TouchHandler>();
        foreach (KeyValuePair<TouchHandler, float> hit in ordered)
        {
            TouchHandler handler = hit.Key;
            if (!m_Handlers.Contains(handler) || !handler.Component.IsTouchable)
            {
                continue;
            }
            if (!handler.m_HandleMultipleTouch && HoldsTouch(handler))
            {
                continue;
            }
            if (handler.Component.Touchable.OnTouchBegan(evt))
            {
                claimants.Add(handler);
                if (handler.SwallowsTouches)
                {
                    break;
                }
            }
        }
        if (claimants.Count > 0)
        {
            m_Claims[evt.fingerId] = claimants;
        }
    }

    // A screen point in the world, through the main camera (the screen point itself without one).
    internal static Vector3 ScreenToWorld(Vector2 screenPoint)
    {
        Camera camera = Camera.main;
        return camera != null
            ? camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f))
            : new Vector3(screenPoint.x, screenPoint.y, 0f);
    }

    private static bool Before(KeyValuePair<TouchHandler, float> a, KeyValuePair<TouchHandler, float> b)
    {
        int pa = a.Key.TouchPriority.Value;
        int pb = b.Key.TouchPriority.Value;
        if (pa != pb)
        {
            return pa > pb;
        }
        return a.Value < b.Value;
    }

    private bool HoldsTouch(TouchHandler handler)
    {
        foreach (List<TouchHandler> claimants in m_Claims.Values)
        {
            if (claimants.Contains(handler))
            {
                return true;
            }
        }
        return false;
    }

    private void Moved(TouchEvent evt)
    {
        List<TouchHandler> claimants;
        if (!m_Claims.TryGetValue(evt.fingerId, out claimants))
        {
            return;
        }
        foreach (TouchHandler handler in claimants.ToArray())
        {
            List<TouchHandler> current;
            if (!m_Claims.TryGetValue(evt.fingerId, out current) || current != claimants)
            {
                // The touch was cancelled meanwhile.
                break;
            }
            if (handler.Component.IsAlive && claimants.Contains(handler))
            {
                handler.Component.Touchable.OnTouchMoved(evt);
            }
        }
    }

    private void Ended(TouchEvent evt)
    {
        List<TouchHandler> claimants;
        if (!m_Claims.TryGetValue(evt.fingerId, out claimants))
        {
            return;
        }
        m_Claims.Remove(evt.fingerId);
        foreach (TouchHandler handler in claimants)
        {
            if (handler.Component.IsAlive)
            {
                handler.Component.Touchable.OnTouchEnded(evt);
            }
        }
    }
}
