/*
 * Replaces the renderer's shader with the Clip Height shader and sets its _PositionTop and
 * _PositionBottom floats. Before an anchor is assigned, the two values are set once, from the main
 * camera's pixel height. After that, each frame sets the top to the renderer's world bounds and
 * the bottom to the anchor's y.
 */
using UnityEngine;


/// <summary>
/// Awake reads the Renderer with GetComponent, which this attribute guarantees is present.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class CocktailPickHeightClipper : MonoBehaviour {

    private const string CLIP_HEIGHT_SHADER_ID = "Landano Studios/Clip Height";
    
    private const string BOTTOM_POSITION_PROPERTY_NAME = "_PositionBottom";
    private const string TOP_POSITION_PROPERTY_NAME = "_PositionTop";
    
    private Renderer m_Renderer;
    
    /// <summary>
    /// While this is null, Update leaves the positions at the camera-based values set in Awake.
    /// </summary>
    private Transform m_Anchor;

    public Transform Anchor {
        get {
            return m_Anchor;
        }
        set {
            m_Anchor = value;
        }
    }
    
    public float BottomPosition {
        set {
            SetMaterialFloat(BOTTOM_POSITION_PROPERTY_NAME, value);
        }
    }
    
    public float TopPosition {
        set {
            SetMaterialFloat(TOP_POSITION_PROPERTY_NAME, value);
        }
    }
    
    //--------------------------------------------------------------------------
    // OVERRIDE INHERITED CLASS METHODS
    //--------------------------------------------------------------------------
    private void Awake() {
        // The renderer must be cached before the shader swap and position setup, since both use
        // it.
        m_Renderer = gameObject.GetComponent<Renderer>();        

        SetClipHeightShader();
        SetMaxPositions();
    }
    
    private void Update() {
        UpdateClipPositions();
    }
    
    //--------------------------------------------------------------------------
    // PUBLIC METHODS
    //--------------------------------------------------------------------------
    public void UpdateClipPositions() {
        if (m_Anchor != null) {            
            // Recomputed every frame from the renderer's world-space bounds top, so the band
            // follows the pick as it moves.
            TopPosition = m_Renderer.bounds.max.y;
            BottomPosition = m_Anchor.position.y;
        }
    }
    
    //--------------------------------------------------------------------------
    // PRIVATE METHODS
    //--------------------------------------------------------------------------
    private void SetClipHeightShader() {
        Shader clipHeightShader = Shader.Find(CLIP_HEIGHT_SHADER_ID);
        // If the shader cannot be found, the original shader stays, but the float properties are
        // still written to the material.
        if (m_Renderer.material != null && clipHeightShader != null) {
            m_Renderer.material.shader = clipHeightShader;
        }
    }
    
    private void SetMaxPositions() {
        // Example: for a 1080-pixel-tall camera, the bottom is set to −1080 and the top to 1080,
        // in world units.
        BottomPosition = - Camera.main.pixelHeight;
        TopPosition = Camera.main.pixelHeight;
    }
        
    private void SetMaterialFloat(string propertyName, float value) {
        if (m_Renderer.material != null) {
            // Reading renderer.material gives this renderer its own material instance, so values
            // set here do not change other objects that share the material.
            m_Renderer.material.SetFloat(propertyName, value);
        }
    }        
}
