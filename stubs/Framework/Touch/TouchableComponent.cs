// Stand-in for the studio framework's TouchableComponent: registers a touchable with TouchManager and hit-tests its colliders.
using UnityEngine;

public class TouchableComponent
{
    // What touchables report to their observers about a touch. Touched/OffTouched are other
    // spellings the game reads for the same began/ended values.
    public enum TouchableComponentState
    {
        TouchBegan,
        TouchMoved,
        TouchEnded,
        TouchCancel,
        Touched = TouchBegan,
        OffTouched = TouchEnded
    }

    private readonly ITouchable m_Touchable;
    private readonly bool m_RequiresHit;
    private TouchHandler m_TouchHandler;

    // requiresHit: the touchable is offered only the touches that begin on its colliders (those of its
    // own GameObject, else of its children); otherwise it is offered every touch.
    public TouchableComponent(ITouchable touchable, bool requiresHit)
    {
        m_Touchable = touchable;
        m_RequiresHit = requiresHit;
    }

    public ITouchable Touchable
    {
        get { return m_Touchable; }
    }

    // Hit-tests only the colliders of the touchable's own object, never its children's.
    internal bool OwnCollidersOnly { get; set; }

    // The hit test of a touchable without any collider (none: it is never hit); gives the depth.
    internal System.Func<Vector3, float?> NoColliderHitTest { get; set; }

    public TouchHandler getTouchHandler()
    {
        return m_TouchHandler;
    }

    public void RegisterTouchComponent(TouchHandler.Priority priority)
    {
        if (m_TouchHandler != null)
        {
            TouchManager.Instance.RemoveHandler(m_TouchHandler);
        }
        m_TouchHandler = new TouchHandler(this, priority);
        TouchManager.Instance.AddHandler(m_TouchHandler);
    }

    public void UnregisterTouchComponent()
    {
        if (m_TouchHandler != null)
        {
            if (!TouchManager.IsInstanceNull)
            {
                TouchManager.Instance.RemoveHandler(m_TouchHandler);
            }
            m_TouchHandler = null;
        }
    }

    // False once the touchable's component is destroyed.
    internal bool IsAlive
    {
        get
        {
            Object unityObject = m_Touchable as Object;
            return m_Touchable != null && (ReferenceEquals(unityObject, null) || unityObject != null);
        }
    }

    // Whether the touchable can take touches now: its object is active and, for a script, enabled.
    internal bool IsTouchable
    {
        get
        {
            if (!IsAlive)
            {
                return false;
            }
            Behaviour behaviour = m_Touchable as Behaviour;
            if (behaviour != null)
            {
                return behaviour.isActiveAndEnabled;
            }
            Component component = m_Touchable as Component;
            return component == null || component.gameObject.activeInHierarchy;
        }
    }

    // Whether a touch at this screen point is on the touchable, through the main camera.
    internal bool HitTestScreen(Vector2 screenPoint)
    {
        float depth;
        return HitTest(TouchManager.ScreenToWorld(screenPoint), out depth);
    }

    // Whether a touch at this world point (x, y) is on the touchable; depth is the z of the nearest
    // collider hit (smaller is nearer the camera).
    internal bool HitTest(Vector3 worldPoint, out float depth)
    {
        depth = 0f;
        Component component = m_Touchable as Component;
        if (!m_RequiresHit || component == null)
        {
            return !m_RequiresHit;
        }

        bool hit = HitColliders(component.GetComponents<Collider>(), component.GetComponents<Collider2D>(), worldPoint, ref depth, out bool any);
        if (!any && !OwnCollidersOnly)
        {
            hit = HitColliders(component.GetComponentsInChildren<Collider>(), component.GetComponentsInChildren<Collider2D>(), worldPoint, ref depth, out any);
        }
        if (!any && NoColliderHitTest != null)
        {
            float? hitDepth = NoColliderHitTest(worldPoint);
            hit = hitDepth.HasValue;
            depth = hitDepth.HasValue ? hitDepth.Value : 0f;
        }
        return hit;
    }

    private static bool HitColliders(Collider[] colliders, Collider2D[] colliders2D, Vector3 worldPoint, ref float depth, out bool any)
    {
        any = false;
        bool hit = false;
        float nearest = float.MaxValue;
        foreach (Collider collider in colliders)
        {
            any = true;
            if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy)
            {
                continue;
            }
            Bounds bounds = collider.bounds;
            if (worldPoint.x >= bounds.min.x && worldPoint.x <= bounds.max.x
                && worldPoint.y >= bounds.min.y && worldPoint.y <= bounds.max.y)
            {
                hit = true;
                nearest = Mathf.Min(nearest, bounds.min.z);
            }
        }
        foreach (Collider2D collider in colliders2D)
        {
            any = true;
            if (collider == null || !collider.isActiveAndEnabled)
            {
                continue;
            }
            if (collider.OverlapPoint(new Vector2(worldPoint.x, worldPoint.y)))
            {
                hit = true;
                nearest = Mathf.Min(nearest, collider.transform.position.z);
            }
        }
        if (hit)
        {
            depth = nearest;
        }
        return hit;
    }
}
