/*
 * Static helpers that render a camera into a Texture2D and that save, load, delete or rename image
 * files. Each path is built from the directory, the platform separator, then the filename.
 * RenderToTexture borrows a temporary render texture, reads it back into the destination and
 * releases it within the same call.
 */
using UnityEngine;
using System;
using System.IO;

public class ImageFileManager
{
    public static Texture2D RenderToTexture(Camera cameraToRender, int textureWidth, int textureHeight, Texture2D destination = null, bool apply = true, bool respectAspect = false)
    {
        if (cameraToRender != null)
        {
            RenderTexture renderTexture = null;
            // With respectAspect, the target matches the requested size and the camera aspect is
            // set to match, so 512x256 gives 2. Otherwise the target is screen-sized.
            if (respectAspect)
            {
                renderTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 24);
            }
            else
            {
                renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
            }
            renderTexture.DiscardContents();
            RenderTexture.active = renderTexture;

            if (respectAspect)
            {
                cameraToRender.aspect = (float)textureWidth / (float)textureHeight;
            }

            cameraToRender.targetTexture = renderTexture;
            cameraToRender.Render();

            if (destination == null)
            {
                destination = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
            }
            // ReadPixels copies from RenderTexture.active starting at the lower-left corner, so a
            // screen-sized target yields only a textureWidth by textureHeight region.
            destination.ReadPixels(new Rect(0.0f, 0.0f, textureWidth, textureHeight), 0, 0, false);

            // When apply is false, the pixels stay unuploaded until the caller calls Apply.
            if (apply)
            {
                destination.Apply();
            }

            cameraToRender.targetTexture = null;

            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null;

            // Every render also unloads unused assets and forces a garbage collection.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        return destination;
    }


    public static void SaveTextureToDisk(string directory, string filename, Texture2D texture)
    {
        if(!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Writes PNG bytes and replaces any existing file of the same name.
        File.WriteAllBytes(directory + Path.DirectorySeparatorChar + filename, texture.EncodeToPNG());
    }

    public static Texture2D LoadTextureFromDisk(string directory, string filename)
    {
        int textureWidth = 0;
        int textureHeight = 0;

        string _path = directory + Path.DirectorySeparatorChar + filename;
        if (File.Exists(_path))
        {
            byte[] data = File.ReadAllBytes(_path);
            // The zero size is a placeholder, because LoadImage resizes the texture to the decoded
            // image.
            Texture2D texture2D = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
            texture2D.LoadImage(data);
            data = null;

            return texture2D;
        }

        return null;
    }

    public static void DeleteFileFromDisk(string directory, string filename)
    {
        string _path = directory + Path.DirectorySeparatorChar + filename;
        if(File.Exists(_path))
        {
            File.Delete(_path);
        }
    }

    public static void RenameFileFromDisk(string oldDirectory, string oldFilename, string newDirectory, string newFilename)
    {
        string _path = oldDirectory + Path.DirectorySeparatorChar + oldFilename;
        if(File.Exists(_path))
        {
            string _newPath = newDirectory + Path.DirectorySeparatorChar + newFilename;

            // File.Move throws if the new path already exists or its directory is missing. Nothing
            // happens when the old file is absent.
            File.Move(_path, _newPath);
        }
    }
}
