using UnityEngine;

/// <summary>
/// Smoke drawn over the oven window. The oven makes it thicker as the baking progresses by
/// raising the alpha of every renderer under this object.
/// </summary>
public class OvenSmoke : MonoBehaviour
{
    protected Renderer[] m_Renderers;

    protected virtual void Awake()
    {
        m_Renderers = GetComponentsInChildren<Renderer>(true);
    }

    protected virtual void OnDestroy()
    {
        m_Renderers = null;
    }

    /// <summary>
    /// Alpha is clamped to 0..1; renderers whose material has no colour are left alone.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (m_Renderers == null)
        {
            m_Renderers = GetComponentsInChildren<Renderer>(true);
        }

        alpha = Mathf.Clamp01(alpha);

        foreach (Renderer smokeRenderer in m_Renderers)
        {
            if (smokeRenderer == null || smokeRenderer.material == null || !smokeRenderer.material.HasProperty("_Color"))
            {
                continue;
            }

            Color color = smokeRenderer.material.color;
            color.a = alpha;
            smokeRenderer.material.color = color;
        }
    }
}
