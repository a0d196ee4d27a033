using UnityEngine;

/// <summary>
/// Script that controls the background of the lunchbox
/// </summary>
public class BackgroundLayer : LunchboxLayer
{

    private const string BACKGROUND_PATH = "Textures/LunchboxBackgrounds/";
    private const string DEFAULT_BACKGROUND = "Empty";

    /// <summary>
    /// The sfx to play when selecting a different background
    /// </summary>
    [SerializeField]
    private AudioClip m_BackgroundSelectedSFX = null;

    /// <summary>
    /// Reference to the mesh renderer we change
    /// </summary>
    [SerializeField]
    private MeshRenderer m_BackgroundMeshRenderer = null;
        
    // Holds the background name
    private string m_BackgroundName = string.Empty;

    // =============================================================================
    // PUBLIC
    // =============================================================================

    /// <summary>
    /// Retrieve the backgroundname
    /// </summary>
    public string BackgroundName
    {
        get { return m_BackgroundName; }
    }

    public override void InitializeLayer(LunchboxManager lunchboxManagerParent)
    {
        base.InitializeLayer(lunchboxManagerParent);

        m_BackgroundMeshRenderer.enabled = false;
    }

    /// <summary>
    /// Updates the background of the lunchbox
    /// </summary>
    /// <param name="newBackgroundID">The background name</param>
    public void SwitchBackground(string newBackgroundID)
    {
        // Empty IDs, reselecting the current background and recipe IDs are ignored, so no sound
        // plays and no texture reloads.
        if(!string.IsNullOrEmpty(newBackgroundID) && !m_BackgroundName.Equals(newBackgroundID) && !GenericFunctions.IsRecipe(newBackgroundID))
        {
            // Play SFX
            if (null != m_BackgroundSelectedSFX)
            {
                AudioManager.Instance.PlaySFX(m_BackgroundSelectedSFX);
            }

            m_BackgroundName = newBackgroundID;

            // The "Empty" background just hides the renderer instead of loading a texture.
            if (m_BackgroundName.Equals(DEFAULT_BACKGROUND))
            {
                m_BackgroundMeshRenderer.enabled = false;
            }
            else
            {
                m_BackgroundMeshRenderer.enabled = true;
                // If the resource is missing, the cast gives null and the texture is cleared.
                m_BackgroundMeshRenderer.material.SetTexture("_MainTex", Resources.Load(BACKGROUND_PATH + m_BackgroundName) as Texture);
            }
        }
    }

    public void OnShapeSet(Texture2D shapeMask)
    {
        // The shape mask clips the background to the lunchbox outline.
        m_BackgroundMeshRenderer.material.SetTexture("_SrcTex", shapeMask);
    }   
}
