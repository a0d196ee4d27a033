/*
 * Owns a lunchbox's four layers and wires them together. Initialize hands the manager to each
 * layer once, and OnShapeSet passes a new shape's masks on to the sticker, drawing and background
 * layers. The open, close and latch calls are forwarded to whichever LunchboxShape the shape layer
 * currently holds, so the shape layer must have created a shape before they are used.
 */
using UnityEngine;

public class LunchboxManager : RecipeItem
{
    [SerializeField]
    private DrawingLayer m_DrawingLayer;
    [SerializeField]
    private StickerLayer m_StickerLayer;
    [SerializeField]
    private ShapeLayer m_ShapeLayer;
    [SerializeField]
    private BackgroundLayer m_BackgroundLayer;
	
    private Texture2D m_CurrentMask;
    private Texture2D m_CurrentStickerMask;
    /// <summary>
    /// Guards Initialize so the layers are wired only once, whether it first runs from Awake or
    /// from an outside call.
    /// </summary>
    private bool m_Initialized = false;

    public DrawingLayer DrawingLayer
    {
        get { return m_DrawingLayer; }
    }

    public StickerLayer StickerLayer
    {
        get { return m_StickerLayer; }
    }

    public ShapeLayer ShapeLayer
    {
        get { return m_ShapeLayer; }
    }

    public BackgroundLayer BackgroundLayer
    {
        get { return m_BackgroundLayer; }
    }

    public Texture2D CurrentMask
    {
        get { return m_CurrentMask; }
    }

    public Texture2D CurrentStickerMask
    {
        get { return m_CurrentStickerMask; }
    }

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (!m_Initialized)
        {
            m_Initialized = true;
            ShapeLayer.InitializeLayer(this);
            BackgroundLayer.InitializeLayer(this);
            StickerLayer.InitializeLayer(this);
            DrawingLayer.InitializeLayer(this);   
        }
    }

    public void OpenLunchbox(LunchboxShape.OnAnimationEnd AnimationEndDelegate = null, LunchboxShape.OnAnimationUpdate AnimationUpdateDelegate = null)
    {
        m_ShapeLayer.LunchboxShape.OpenLunchbox(AnimationEndDelegate, AnimationUpdateDelegate);
    }

    public void CloseLunchbox(LunchboxShape.OnAnimationEnd AnimationEndDelegate = null, LunchboxShape.OnAnimationUpdate AnimationUpdateDelegate = null)
    {
        m_ShapeLayer.LunchboxShape.CloseLunchbox(AnimationEndDelegate, AnimationUpdateDelegate);
    }

    public void OnShapeSet(Texture2D shapeMask, Texture2D stickerMask)
    {
        // The masks are kept so CurrentMask and CurrentStickerMask report the latest shape; the
        // sticker layer gets the sticker mask, while the drawing and background layers share the
        // shape mask.
        m_CurrentMask = shapeMask;
        m_CurrentStickerMask = stickerMask;

        m_StickerLayer.OnShapeSet(stickerMask);
        m_DrawingLayer.OnShapeSet(shapeMask);
        m_BackgroundLayer.OnShapeSet(shapeMask);
    }

    public void EnableLatchButton(bool enable = true, LunchboxShape.OnLatchPress LatchPress = null)
    {
        ShapeLayer.LunchboxShape.EnableLatchButton(enable, LatchPress);
    }
}
