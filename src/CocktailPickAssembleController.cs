/*
 * Assembles a cocktail pick by snapping its top layer down onto an anchor. While the player drags,
 * the layer may only move downward, and an indent sprite fades in as the layer nears the assembled
 * anchor. While enabled and idle, the pick hovers and its shadow animates; finishing the assembly
 * stops the shadow. The pick counts as placed when a Renderer is found on this object or its
 * active children. Without one, Reset only returns the top layer to its separated anchor, and
 * enabling or disabling skips the base handling.
 */
using UnityEngine;


public class CocktailPickAssembleController : SnapToAnchorAssembleController {
    private const float DEFAULT_INDENT_SPRITE_ALPHA = 0.0f;
    /// <summary>
    /// Floor for the drag distance, so the alpha calculation never divides by a value below 1.
    /// </summary>
    private const float MINIMUM_DISTANCE = 1.0f;

    [SerializeField]
    protected HoverAnimation m_HoverAnimation;
    
    [SerializeField]
    protected HoverShadow m_Shadow;
    
    [SerializeField]
    private LandanoSprite m_IndentSprite;
    
    /// <summary>
    /// Vertical span from the separated anchor to the assembled anchor, captured when assembling
    /// starts.
    /// </summary>
    private float m_OriginalDistance;
    /// <summary>
    /// Lowest y accepted so far; SetPositionY rejects anything at or above it.
    /// </summary>
    private float m_PreviousY;

    //--------------------------------------------------------------------------
    // OVERRIDE INHERITED CLASS METHODS
    //--------------------------------------------------------------------------
    protected override void Awake() {
        base.Awake();
        
        SetIndentSpriteAlpha(DEFAULT_INDENT_SPRITE_ALPHA);
    }

    public override void Reset() {
        if (IsCocktailPickAddedToAnchor()) {
            base.Reset();
            
            SetIndentSpriteAlpha(DEFAULT_INDENT_SPRITE_ALPHA);
            
            Hover(true);
            
            if (m_Shadow != null) {
                m_Shadow.SetShadowAlpha(0.1f);
                m_Shadow.Animate = true;
            }
        } else {
            // With no pick present, the top layer is only put back and the flags cleared, without
            // the base reset, hover or shadow.
            m_TopLayer.transform.position = m_TopLayerSeparatedAnchor.transform.position;
            
            m_IsAssembled = false;
            m_IsAssembling = false;
            
            SetTopLayerActive(true);
        }
    }

    protected override void OnEnable() {
        // Hover and the shadow animation start only when a pick is present, and so does the base
        // enable handling.
        if (IsCocktailPickAddedToAnchor()) {
            base.OnEnable();       
            
            Hover(true);
            
            if (m_Shadow != null) {
                m_Shadow.SetShadowAlpha(0.1f);
                m_Shadow.Animate = true;
            }
        }
    }

    protected override void OnDisable() {
        if (IsCocktailPickAddedToAnchor()) {
            base.OnDisable();
            
            Hover(false);
            
            if (m_Shadow != null) {
                m_Shadow.SetShadowAlpha(0.0f);
            }
        }
    }

    protected override void StartAssembling() {
        base.StartAssembling();
        
        Hover(false);
        
        m_PreviousY = m_TopLayerSeparatedAnchor.transform.position.y;
        // Example: separated y 5 and assembled y 2 give a distance of 3; a distance of 0.4 would
        // be clamped up to 1.
        m_OriginalDistance = m_TopLayerSeparatedAnchor.transform.position.y - m_TopLayerAssembledAnchor.transform.position.y;
        m_OriginalDistance = Mathf.Clamp(m_OriginalDistance, MINIMUM_DISTANCE, float.MaxValue);
    }

    protected override void OnAssemblingUpdate() {
        base.OnAssemblingUpdate();
        
        if (m_IndentSprite == null) {
            Debug.LogWarning("m_IndentSprite is null.", gameObject);            
            return;
        }

        // Example: at y 3.5 with the assembled anchor at 2 and a distance of 3, the gap is 1.5 and
        // the alpha is 1 − 1.5/3 = 0.5, reaching 1 at the anchor.
        float gapDistance = transform.position.y - m_TopLayerAssembledAnchor.transform.position.y;
        float alpha = 1.0f - (Mathf.Abs(gapDistance) / Mathf.Abs(m_OriginalDistance));
        
        SetIndentSpriteAlpha(alpha);
    }

    protected override void OnAssemblingCompleted() {
        base.OnAssemblingCompleted();
        
        if (m_Shadow != null) {
            m_Shadow.Animate = false;
            m_Shadow.SetShadowAlpha(0.0f);
        }
    }

    //--------------------------------------------------------------------------
    // PROTECTED METHODS
    //--------------------------------------------------------------------------
    protected override void SetPositionY(float y) {
        // Only lower positions are applied, so the pick cannot be dragged back up during assembly;
        // m_PreviousY starts at the separated anchor's y.
        if (y < m_PreviousY) {
            base.SetPositionY(y);
            
            m_PreviousY = y;
        }
    }
            
    //--------------------------------------------------------------------------
    // PRIVATE METHODS
    //--------------------------------------------------------------------------
    private void SetIndentSpriteAlpha(float alpha) {        
        if (m_IndentSprite == null) {
            return;
        }

        // Reading renderer.material gives this renderer its own material instance, so the alpha
        // change affects only this indent sprite.
        Material indentSpriteMaterial = m_IndentSprite.renderer.material;

        if (indentSpriteMaterial == null) {
            Debug.LogWarning("indentSpriteMaterial is null.", gameObject);            
            return;
        }

        Color color = indentSpriteMaterial.color;
        color.a = alpha;
        
        indentSpriteMaterial.color = color;
    }

    private bool IsCocktailPickAddedToAnchor() {
        // GetComponentsInChildren also checks this GameObject and, by default, skips inactive
        // children.
        Renderer[] piecesInAssembledAnchor = GetComponentsInChildren<Renderer>();
        return piecesInAssembledAnchor.Length > 0;
    }

    private void Hover(bool enable) {
        if (m_HoverAnimation != null) {
            if (enable) {
                m_HoverAnimation.StartHovering(false);
            } else {
                m_HoverAnimation.StopHovering();
            }
        }
    }
}
