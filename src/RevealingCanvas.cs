/*
 * Paint canvas that draws strokes with an optional outline, reports each touch position to a
 * CanvasEvaluation in world space, and relays the evaluation's notifications to its own observers.
 * On touch begin and move, the touch point is converted through the main camera. The evaluation is
 * then given the current point, the previous point and the active checkpoint id. Drawing colors
 * and widths come from SetColors and SetBrushScale; the latter adjusts raw scales for canvas size
 * and object scale. StartHint and StopHint switch an attached RevealCanvasHint on and off.
 */
using UnityEngine;

public class RevealingCanvas : TouchableCanvas
{
    public bool m_RenderOutline = true;

    public CanvasEvaluation m_Evaluation = null;

    public RevealCanvasHint m_Hint = null;

    public string m_Key = string.Empty;

    public const float BRUSH_DEFAULT_SCALE = 0.5f;

    /// <summary>
    /// Holds a value already resized by ResizeBrushScale, not the raw value passed to
    /// SetBrushScale.
    /// </summary>
    protected float m_InlineBrushScale = 0.5f;

    protected float m_OutlineBrushScale = 1f;

    protected Vector3 m_LastTouchPosition = Vector3.zero;

    protected Color m_InlineColor;

    protected Color m_OutlineColor;

    /// <summary>
    /// Start point of the previous segment in the current stroke; null at the start of a stroke.
    /// </summary>
    protected Vector2? m_LastPosition;

    /// <summary>
    /// Passed to every TestHits call; observers set it through CurrentEvaluationCheckpointID.
    /// </summary>
    protected object m_CurrentEvaluationCheckpointID = null;

    [SerializeField]
    protected float m_GameplayScale = 1f;

    /// <summary>
    /// Holds the last touch event this canvas received, even when the touch was refused.
    /// </summary>
    private TouchEvent m_SuccessfulTouchEvent = null;

    public CanvasEvaluation Evaluation
    {
        get
        {
            return m_Evaluation;
        }
    }

    public object CurrentEvaluationCheckpointID
    {
        get
        {
            return m_CurrentEvaluationCheckpointID;
        }
        set
        {
            m_CurrentEvaluationCheckpointID = value;
        }
    }

    public TouchEvent SuccessfulTouchEvent
    {
        get
        {
            return m_SuccessfulTouchEvent;
        }
    }

    protected override void Awake()
    {
        if (m_CreateCanvasTexture)
        {
            // The texture is square, using m_CanvasSize for both width and height.
            CanvasTexture = CreateCustomCanvasTexture(m_CanvasSize, m_CanvasSize);
        }
        InitializeOpenGL();
        if (m_CreateCanvasTexture)
        {
            Clear();
        }
        m_InlineColor = m_BrushColor;
        // Both colors start as the base brush color until SetColors replaces them.
        m_OutlineColor = m_BrushColor;
    }

    protected override void Start()
    {
        base.Start();
        if (m_Evaluation != null)
        {
            // Lets OnNotify receive this evaluation's notifications and forward them to this
            // canvas's observers.
            m_Evaluation.RegisterObserver(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_Evaluation != null)
        {
            m_Evaluation.UnregisterObserver(this);
        }
        m_Evaluation = null;
        m_Hint = null;
    }

    public static Texture2D CreateCustomCanvasTexture(int width, int height)
    {
        // ARGB32 with no mipmaps; Clamp wrapping keeps strokes near an edge from bleeding to the
        // opposite side.
        Texture2D texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);
        texture2D.wrapMode = TextureWrapMode.Clamp;
        texture2D.Apply(false, false);
        return texture2D;
    }

    public virtual void StartHint()
    {
        if (m_Hint != null)
        {
            m_Hint.IsActive = true;
        }
    }

    public virtual void StopHint()
    {
        if (m_Hint != null)
        {
            m_Hint.IsActive = false;
        }
    }

    public void GenerateCheckpoints()
    {
        if (m_Evaluation != null)
        {
            m_Evaluation.GenerateCheckpoints();
        }
    }

    public void SetBrushScale(float inlineScale, float outlineBrushScale)
    {
        m_InlineBrushScale = ResizeBrushScale(inlineScale);
        m_OutlineBrushScale = ResizeBrushScale(outlineBrushScale);
    }

    public virtual void SetColors(Color inlinebrushColor, Color outlineColor)
    {
        m_InlineColor = inlinebrushColor;
        m_OutlineColor = outlineColor;
    }

    public override void RenderLine(Vector2 start, Vector2 end)
    {
        if (m_RenderOutline)
        {
            // Outline pass first, at full outline width, so the inline pass drawn next sits on top
            // of it.
            BrushColor = m_OutlineColor;
            BrushScale = m_OutlineBrushScale;
            base.RenderLine(start, end);
            BrushColor = m_InlineColor;
            // The inline width is the two stored scales multiplied: stored outline 2 and stored
            // inline 0.5 give an inline pass of 1.
            BrushScale = m_OutlineBrushScale * m_InlineBrushScale;
            base.RenderLine(start, end);
            if (m_LastPosition.HasValue)
            {
                // Joins this segment to the start of the previous one with the inline brush, so
                // consecutive segments have no gaps in the fill.
                base.RenderLine(start, m_LastPosition.Value);
            }
            // After this call the brush color and scale stay at their inline values.
            m_LastPosition = start;
        }
        else
        {
            BrushColor = m_InlineColor;
            BrushScale = m_InlineBrushScale;
            base.RenderLine(start, end);
        }
    }

    public virtual void Fill()
    {
        if (m_Renderer != null && m_Renderer.material != null)
        {
            // Replaces the displayed texture with plain white instead of painting onto the canvas
            // texture.
            m_Renderer.material.mainTexture = Texture2D.whiteTexture;
        }
    }

    protected virtual float ResizeBrushScale(float initialBrushScale)
    {
        float largerAxisScale = Mathf.Max(m_Renderer.transform.localScale.x, m_Renderer.transform.localScale.y);
        // Scales by canvas pixels per unit of the larger axis. For example, 0.5 with a 512 canvas,
        // local scale (4, 2) and gameplay scale 1 gives 0.5 × 512 / 4 = 64.
        return initialBrushScale * (float)m_CanvasSize / largerAxisScale * m_GameplayScale;
    }

    private void UpdateCanvasEvaluation(Vector2 touchPosition)
    {
        if (m_Evaluation != null)
        {
            Vector3 position = new Vector3(touchPosition.x, touchPosition.y, 0f);
            Vector3 worldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(position);
            // The evaluation gets the segment from the previous world point to this one, so fast
            // moves are tested along their whole path.
            m_Evaluation.TestHits(worldPosition, m_LastTouchPosition, m_CurrentEvaluationCheckpointID);
            m_LastTouchPosition = worldPosition;
        }
    }

    public override bool OnTouchBegan(TouchEvent evt)
    {
        m_SuccessfulTouchEvent = evt;
        if (!IsEnabled)
        {
            return false;
        }
        // Starts a new stroke, so its first segment is not joined to the end of the last one.
        m_LastPosition = null;
        bool result = base.OnTouchBegan(evt);
        if (result)
        {
            Vector3 position = new Vector3(evt.position.x, evt.position.y, 0f);
            Vector3 worldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(position);
            // Seeding the previous point with the current one makes the first test a zero-length
            // segment at the touch point.
            m_LastTouchPosition = worldPosition;
            UpdateCanvasEvaluation(evt.position);
        }
        return result;
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        m_SuccessfulTouchEvent = evt;
        base.OnTouchMoved(evt);
        UpdateCanvasEvaluation(evt.position);
    }

    public override void OnTouchEnded(TouchEvent evt)
    {
        m_SuccessfulTouchEvent = evt;
        base.OnTouchEnded(evt);
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // The evaluation itself is forwarded as args, which lets observers tell completion updates
        // apart from touch states. When m_Evaluation is null, any subject that is not a
        // CanvasEvaluation also matches, since both sides are null.
        if (subject as CanvasEvaluation == m_Evaluation)
        {
            NotifyObservers(subject);
        }
    }
}
