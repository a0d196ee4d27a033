using UnityEngine;

/// <summary>
/// Photos of the game: renders a camera into a texture, and keeps the photo of the finished recipe
/// that the gallery saves.
/// </summary>
public class BakingPhotoManager
{
    private const string RECIPE_PHOTO_RENDER_TEXTURE_PATH = "PhotoRenderTexture";

    private static BakingPhotoManager m_Instance = null;

    public static BakingPhotoManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new BakingPhotoManager();
            }
            return m_Instance;
        }
    }

    protected Texture2D m_RecipePhoto = null;

    /// <summary>
    /// The last photo taken by TakeRecipePhoto; null before the first one or when no camera was
    /// there to take it.
    /// </summary>
    public Texture2D RecipePhoto
    {
        get { return m_RecipePhoto; }
    }

    /// <summary>
    /// Photographs the scene through the main camera at the screenshot size.
    /// </summary>
    public void TakeRecipePhoto()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            Debug.LogWarning("BakingPhotoManager: no main camera to take the recipe photo.");
            m_RecipePhoto = null;
            return;
        }

        m_RecipePhoto = RenderToTexture(camera, (int)GameConstants.SCREENSHOT_ASPECT.x, (int)GameConstants.SCREENSHOT_ASPECT.y,
            TextureFormat.ARGB32, RenderTextureFormat.Default, null, true, true, RECIPE_PHOTO_RENDER_TEXTURE_PATH);
    }

    /// <summary>
    /// Renders the camera and reads the result into destination (a new texture of the given size
    /// and format when null). The render target is the render texture asset at renderTexturePath
    /// in Resources when there is one, else a temporary one of the given format, sized like the
    /// texture with respectAspect (the camera's aspect is then set to match) or like the screen.
    /// </summary>
    public static Texture2D RenderToTexture(Camera camera, int width, int height, TextureFormat textureFormat, RenderTextureFormat renderTextureFormat,
        Texture2D destination, bool apply, bool respectAspect, string renderTexturePath)
    {
        if (camera == null)
        {
            return destination;
        }

        RenderTexture renderTexture = string.IsNullOrEmpty(renderTexturePath) ? null : Resources.Load(renderTexturePath) as RenderTexture;
        bool isTemporary = renderTexture == null;
        if (isTemporary)
        {
            renderTexture = respectAspect
                ? RenderTexture.GetTemporary(width, height, 24, renderTextureFormat)
                : RenderTexture.GetTemporary(Screen.width, Screen.height, 24, renderTextureFormat);
        }

        RenderTexture.active = renderTexture;
        if (respectAspect)
        {
            camera.aspect = (float)width / (float)height;
        }
        camera.targetTexture = renderTexture;
        camera.Render();

        if (destination == null)
        {
            destination = new Texture2D(width, height, textureFormat, false);
        }
        destination.ReadPixels(new Rect(0f, 0f, width, height), 0, 0, false);
        if (apply)
        {
            destination.Apply();
        }

        camera.targetTexture = null;
        RenderTexture.active = null;
        if (isTemporary)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
        }

        return destination;
    }
}
