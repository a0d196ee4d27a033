// Stand-in for the studio framework's WorldSpaceMask: clips the renderers under it to a mask texture placed in the world (its anchor and size); it keeps the mask on their materials and draws nothing.
using UnityEngine;

public class WorldSpaceMask : MonoBehaviour
{
    private bool m_IsActive = true;
    private Transform m_MaskAnchor;
    private Texture2D m_MaskTexture;
    private Vector2 m_MaskSize;
    private float m_Alpha = 1f;

    public bool IsActive
    {
        get { return m_IsActive; }
        set { m_IsActive = value; Apply(); }
    }

    public Transform MaskAnchor
    {
        get { return m_MaskAnchor; }
    }

    public Texture2D MaskTexture
    {
        get { return m_MaskTexture; }
    }

    public Vector2 MaskSize
    {
        get { return m_MaskSize; }
    }

    // The alpha of the clipped-away part (0: hidden).
    public float Alpha
    {
        get { return m_Alpha; }
    }

    // The mask covers size (world units) centred on the anchor.
    public void SetMask(Transform maskAnchor, Texture2D maskTexture, Vector2 size)
    {
        m_MaskAnchor = maskAnchor;
        m_MaskTexture = maskTexture;
        m_MaskSize = size;
        Apply();
    }

    public void SetAlpha(float alpha)
    {
        m_Alpha = alpha;
        Apply();
    }

    private void Apply()
    {
        foreach (Renderer maskedRenderer in GetComponentsInChildren<Renderer>(true))
        {
            Material material = maskedRenderer.material;
            material.SetTexture("_MaskTex", m_IsActive ? m_MaskTexture : null);
            material.SetFloat("_MaskAlpha", m_Alpha);
            if (m_MaskAnchor != null)
            {
                Vector3 center = m_MaskAnchor.position;
                material.SetVector("_MaskRect", new Vector4(center.x - m_MaskSize.x * 0.5f, center.y - m_MaskSize.y * 0.5f, m_MaskSize.x, m_MaskSize.y));
            }
        }
    }
}
