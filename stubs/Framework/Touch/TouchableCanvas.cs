// Stand-in for the studio framework's TouchableCanvas: a Canvas painted by touch (touches mapped through its renderer's bounds to texels) that tells its observers when a touch begins, moves and ends.
using UnityEngine;

public class TouchableCanvas : Canvas, ITouchable
{
    // Maps touches to the world; the main camera when unset.
    public Camera m_Camera;

    // A disabled canvas takes no touch and paints nothing.
    public bool m_IsEnabled = true;

    public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;

    // Off by default, so a tool that follows the finger still gets the touch.
    public bool m_SwallowTouches = false;

    protected TouchableComponent m_TouchableComponent;

    // The last touch position painted, in texels.
    protected Vector2 m_LastCanvasPosition;

    public bool IsEnabled
    {
        get { return m_IsEnabled; }
        set { m_IsEnabled = value; }
    }

    protected override void Start()
    {
        base.Start();
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        m_TouchableComponent.getTouchHandler().m_SwallowsSource = () => m_SwallowTouches;
        // Without a collider, the canvas is touched on its renderer.
        m_TouchableComponent.NoColliderHitTest = world => m_Renderer != null && IsOnCanvas(world) ? m_Renderer.bounds.min.z : (float?)null;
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

    // A screen position as texel coordinates on the canvas texture (scaled by the material's tiling).
    // isInsideTexture tells whether it is on the canvas (its collider, or its renderer without one).
    public Vector2 ToTexturePosition(Vector2 screenPosition, Camera camera, ref bool isInsideTexture)
    {
        isInsideTexture = false;
        if (m_Renderer == null || m_CanvasTexture == null)
        {
            return Vector2.zero;
        }
        if (camera == null)
        {
            camera = Camera.main;
        }
        Vector3 world = camera != null
            ? camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f))
            : new Vector3(screenPosition.x, screenPosition.y, 0f);

        isInsideTexture = IsOnCanvas(world);

        Bounds bounds = m_Renderer.bounds;
        if (bounds.size.x <= 0f || bounds.size.y <= 0f)
        {
            isInsideTexture = false;
            return Vector2.zero;
        }
        Vector2 tiling = m_Renderer.material.mainTextureScale;
        float xPercent = (world.x - bounds.min.x) / bounds.size.x;
        float yPercent = (world.y - bounds.min.y) / bounds.size.y;
        return new Vector2(xPercent * m_CanvasTexture.width * tiling.x, yPercent * m_CanvasTexture.height * tiling.y);
    }

    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        if (!m_IsEnabled)
        {
            return false;
        }
        bool isInside = false;
        Vector2 position = ToTexturePosition(evt.position, m_Camera, ref isInside);
        if (!isInside)
        {
            return false;
        }
        m_LastCanvasPosition = position;
        RenderLine(position, position);
        NotifyObservers(TouchableComponent.TouchableComponentState.TouchBegan);
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        if (m_IsEnabled)
        {
            bool isInside = false;
            Vector2 position = ToTexturePosition(evt.position, m_Camera, ref isInside);
            if (isInside)
            {
                RenderLine(m_LastCanvasPosition, position);
                m_LastCanvasPosition = position;
            }
        }
        NotifyObservers(TouchableComponent.TouchableComponentState.TouchMoved);
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        NotifyObservers(TouchableComponent.TouchableComponentState.TouchEnded);
    }

    private bool IsOnCanvas(Vector3 world)
    {
        bool hasCollider = false;
        foreach (Collider canvasCollider in GetComponents<Collider>())
        {
            hasCollider = true;
            Bounds bounds = canvasCollider.bounds;
            if (canvasCollider.enabled && world.x >= bounds.min.x && world.x <= bounds.max.x && world.y >= bounds.min.y && world.y <= bounds.max.y)
            {
                return true;
            }
        }
        foreach (Collider2D canvasCollider in GetComponents<Collider2D>())
        {
            hasCollider = true;
            if (canvasCollider.OverlapPoint(new Vector2(world.x, world.y)))
            {
                return true;
            }
        }
        if (hasCollider)
        {
            return false;
        }
        Bounds rendererBounds = m_Renderer.bounds;
        return world.x >= rendererBounds.min.x && world.x <= rendererBounds.max.x && world.y >= rendererBounds.min.y && world.y <= rendererBounds.max.y;
    }
}
