// Stand-in for the studio framework's ImageManager: renders a camera into a texture and writes textures to disk as PNG.
using System.IO;
using UnityEngine;

public static class ImageManager
{
    /// <summary>What <paramref name="camera"/> sees, as a new width x height texture.</summary>
    public static Texture2D RenderToTexture(Camera camera, int width, int height, TextureFormat textureFormat, RenderTextureFormat renderTextureFormat)
    {
        RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24);
        RenderTexture previousActive = RenderTexture.active;
        camera.targetTexture = renderTexture;
        camera.Render();
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(width, height, textureFormat, false);
        texture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0, false);
        texture.Apply();
        camera.targetTexture = null;
        RenderTexture.active = previousActive;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture;
    }

    /// <summary>Writes the texture as <paramref name="directory"/>/<paramref name="fileName"/> in PNG, creating the folder.</summary>
    public static void SaveTextureToDisk(string directory, string fileName, Texture2D texture)
    {
        Directory.CreateDirectory(directory);
        File.WriteAllBytes(Path.Combine(directory, fileName), texture.EncodeToPNG());
    }
}
