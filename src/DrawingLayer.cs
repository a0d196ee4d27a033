/*
 * Keeps a colour canvas and a glitter-mask canvas in step, so that strokes on both cover the same
 * area. After Start, the first Update gives each canvas a fresh empty texture. OnColourSelected
 * sends a picked item either to the eraser setup or to a brush colour followed by one of three
 * polish modes. Each mode picks the colour canvas shader and the brush, and decides whether the
 * glitter mask adds paint (BLEND) or removes it (ERASE). Shape masks and brushes always go to both
 * canvases together.
 */
using UnityEngine;

/// <summary>
/// Script that controls the drawing canvases of the lunchbox
/// </summary>
public class DrawingLayer : LunchboxLayer
{
    /// <summary>
    /// Shader texture slot that holds the shape mask on both canvases' materials.
    /// </summary>
    private const string CANVAS_MASK_PROPERTY = "_SrcTex";
    private const string ERASER_ITEM_ID = "Eraser";

    /// <summary>
    /// The sfx to play when selecting a different color
    /// </summary>
    [SerializeField]
    private AudioClip m_ColourSelectedSFX = null;

    /// <summary>
    /// References the canvas to draw onto
    /// </summary>
    [SerializeField]
    private LunchboxCanvas m_Canvas = null;

    /// <summary>
    /// Mask canvas to use for glitter
    /// </summary>
    [SerializeField]
    private LunchboxCanvas m_GlitterMaskCanvas = null;

    [SerializeField]
    private Texture2D m_MatteBrush = null;

    [SerializeField]
    private Texture2D m_GlitterBrush = null;
            
    [SerializeField]
    private Texture2D m_HeartBrush = null;

    /// <summary>
    /// Polish type of the last non-eraser pick, stored by SetColouringMode just before the switch
    /// in OnColourSelected reads it.
    /// </summary>
    private ColorScrollDataItem.eNailPolishType m_NailPolishMode;

    // Default brush size
    private float DEFAULT_BRUSH_SIZE = 0.6f;

    /// <summary>
    /// Raised in Start and lowered on the next Update, so CreateEmptyCanvas runs once per Start.
    /// </summary>
    private bool m_InitializeCanvas;

    // =============================================================================
    // PUBLIC
    // =============================================================================

    /// <summary>
    /// Retrieve the drawing canvas
    /// </summary>
    public LunchboxCanvas DrawingCanvas
    {
        get { return m_Canvas; }
    }

    /// <summary>
    /// Retrieve the glitter mask canvas
    /// </summary>
    public LunchboxCanvas GlitterMaskCanvas
    {
        get { return m_GlitterMaskCanvas; }
    }

    // =============================================================================
    // EVENT_HANDLERS
    // =============================================================================

    /// <summary>
    /// Flags the canvasses to be created on the next Update
    /// </summary>
    protected virtual void Start()
    {
        m_InitializeCanvas = true;
    }

    protected virtual void Update()
    {
        if (m_InitializeCanvas)
        {
            // Lowered before the canvases are built so that later frames skip the creation step.
            m_InitializeCanvas = false;
            CreateEmptyCanvas();
        }
    }

    public void OnShapeSet(Texture2D shapeMask)
    {
        // Both canvases get the same mask, so colour and glitter are clipped to one shape.
        m_Canvas.m_Renderer.material.SetTexture(CANVAS_MASK_PROPERTY, shapeMask);
        m_GlitterMaskCanvas.m_Renderer.material.SetTexture(CANVAS_MASK_PROPERTY, shapeMask);
    }

    public void ActivateGlitter()
    {
        m_GlitterMaskCanvas.IsEnabled = true;
    }

    public void DeactivateGlitter() 
    {
        m_GlitterMaskCanvas.IsEnabled = false;
    }

    /// <summary>
    /// Called when the user selects a colour in the colour picker
    /// </summary>
    /// <param name="colorDataItem">The selected colour</param>
    /// <param name="doNotPlaySFX"></param>
    /// <param name="feedbackUpdate"></param>
    public void OnColourSelected(ColorScrollDataItem colorDataItem, bool doNotPlaySFX = false, bool feedbackUpdate = true)
    {
        if (string.IsNullOrEmpty(colorDataItem.m_ItemId) && !GenericFunctions.IsRecipe(colorDataItem.m_ItemId))
            return; 

        // Play SFX
        if (!doNotPlaySFX && null != m_ColourSelectedSFX)
        {
            AudioManager.Instance.PlaySFX(m_ColourSelectedSFX);
        }

        // The eraser is matched by its exact item ID and skips all colour and mode setup.
        if (colorDataItem.m_ItemId == ERASER_ITEM_ID)
        {
            OnEraserSelected();
        }
        else
        {
            // Setup canvas
            m_Canvas.m_ColorID = colorDataItem.m_ItemId;
            m_Canvas.m_BrushMode = Canvas.eBrushMode.BLEND;
            Color brushColor = colorDataItem.MainColor;

            // When the item's data is not initialized, the colour comes from
            // GameConstants.GAME_COLORS. For example, an ID "RedGlitter" is looked up as "Red". If
            // the key is missing, the item's MainColor stays.
            if (!colorDataItem.IsDataInitialized)
            {
                string colorID = colorDataItem.m_ItemId;
                if (colorDataItem.m_ItemId.Contains("Glitter"))
                {
                    // Keeps only the text before the first "Glitter", so anything after that word
                    // is also dropped.
                    colorID = colorDataItem.m_ItemId.Substring(0, colorDataItem.m_ItemId.IndexOf("Glitter"));
                }

                if (GameConstants.GAME_COLORS.ContainsKey(colorID))
                {
                    ColorPalette colors = GameConstants.GAME_COLORS[colorID];

                    brushColor = colors.m_ColourBase;
                }
            }

            // GlitterMode and HeartMode replace this colour with white, while MatteMode keeps it.
            m_Canvas.BrushColor = brushColor;

            SetColouringMode(colorDataItem.NailPolishType);

            // Any other polish type leaves the shader, brush and glitter mask mode as they were.
            switch (m_NailPolishMode)
            {
                case ColorScrollDataItem.eNailPolishType.GLITTER:
                    GlitterMode(colorDataItem);
                    break;

                case ColorScrollDataItem.eNailPolishType.HEART:
                    HeartMode(colorDataItem);
                    break;

                case ColorScrollDataItem.eNailPolishType.MATTE:
                    MatteMode();
                    break;
            }
        }
    }

    public void SetBrush(Texture2D brushTexture, float brushScale)
    {
        // Texture and scale are set on both canvases so the mask strokes match the colour strokes.
        m_Canvas.BrushTexture = brushTexture;
        m_GlitterMaskCanvas.BrushTexture = brushTexture;

        m_Canvas.BrushScale = brushScale;
        m_GlitterMaskCanvas.BrushScale = brushScale;
    }

    // =============================================================================
    // PRIVATE
    // =============================================================================

    private void CreateEmptyCanvas()
    {
        SetEmptyCanvas(m_Canvas);
        SetEmptyCanvas(m_GlitterMaskCanvas);
    }

    private void OnEraserSelected()
    {
        // The colour ID becomes the enum's name, "ERASE".
        m_Canvas.m_ColorID = Canvas.eBrushMode.ERASE.ToString();
        m_Canvas.m_BrushMode = Canvas.eBrushMode.ERASE;
        m_Canvas.SetColorsModeShader(); // The eraser should remove colors, not add them
        // The glitter mask also erases, so glitter goes wherever colour is removed.
        m_GlitterMaskCanvas.m_BrushMode = Canvas.eBrushMode.ERASE;

        SetBrush(m_MatteBrush, DEFAULT_BRUSH_SIZE);
    }

    private void SetColouringMode(ColorScrollDataItem.eNailPolishType nailPolishType)
    {
        m_NailPolishMode = nailPolishType;
    }

    private void SetEmptyCanvas(TouchableCanvas canvas)
    {
        // Replaces the canvas texture with a new square one, m_CanvasSize on each side, then
        // clears it.
        canvas.CanvasTexture = Canvas.CreateCanvasTexture(canvas.m_CanvasSize, canvas.m_CanvasSize, true);
        canvas.Clear();
    }

    private void HeartMode (ColorScrollDataItem colorDataItem)
    {
        // Heart strokes erase the glitter mask beneath them.
        m_GlitterMaskCanvas.m_BrushMode = Canvas.eBrushMode.ERASE;

        // Heart mode paints white and gets its look from the heart shader, fed the item's shader
        // base and outline colours.
        m_Canvas.BrushColor = Color.white;

        m_Canvas.SetHeartModeShader();
        m_Canvas.SetColors(Color.white, colorDataItem.ShaderBaseColor, colorDataItem.ShaderOutlineColor);

        SetBrush(m_HeartBrush, DEFAULT_BRUSH_SIZE);
    }

    private void MatteMode ()
    {
        // Matte strokes erase the glitter mask and draw with the brush colour set in
        // OnColourSelected.
        m_GlitterMaskCanvas.m_BrushMode = Canvas.eBrushMode.ERASE;

        m_Canvas.SetColorsModeShader();

        SetBrush(m_MatteBrush, DEFAULT_BRUSH_SIZE);
    }

    private void GlitterMode(ColorScrollDataItem colorDataItem)
    {
        // This is the only mode in which the glitter mask blends, so its strokes add glitter.
        m_GlitterMaskCanvas.m_BrushMode = Canvas.eBrushMode.BLEND;

        m_Canvas.BrushColor = Color.white;

        m_Canvas.SetGlitterModeShader();
        m_Canvas.SetColors(Color.white, colorDataItem.ShaderBaseColor, colorDataItem.ShaderOutlineColor);

        SetBrush(m_GlitterBrush, DEFAULT_BRUSH_SIZE);
    }
}
