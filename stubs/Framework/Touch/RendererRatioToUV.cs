// Stand-in for the studio framework's RendererRatioToUV: tiles its renderer's main texture to the renderer's proportions, so a square texture is not stretched on an oblong surface.
using UnityEngine;

public class RendererRatioToUV : MonoBehaviour
{
    // The shorter side shows the whole texture; the longer one a share of it.
    public void ApplyTiling()
    {
        Renderer target = GetComponent<Renderer>();
        if (target == null)
        {
            return;
        }
        Vector3 size = target.bounds.size;
        if (size.x <= 0f || size.y <= 0f)
        {
            return;
        }
        target.material.mainTextureScale = size.x >= size.y
            ? new Vector2(1f, size.y / size.x)
            : new Vector2(size.x / size.y, 1f);
    }
}
