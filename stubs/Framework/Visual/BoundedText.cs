// Stand-in for the studio framework's BoundedText: a TextMesh label that shrinks its text to stay within a maximum width.
using UnityEngine;

public class BoundedText : MonoBehaviour
{
    [SerializeField]
    protected TextMesh m_TextMesh;

    /// <summary>Widest the text may be, in world units; 0 for no limit.</summary>
    public float m_MaxWidth;

    private Vector3 m_OriginalScale;
    private bool m_HasOriginalScale;

    public void UpdateText(string text)
    {
        if (m_TextMesh == null)
        {
            m_TextMesh = GetComponentInChildren<TextMesh>();
        }
        m_TextMesh.text = text;

        Transform textTransform = m_TextMesh.transform;
        if (!m_HasOriginalScale)
        {
            m_OriginalScale = textTransform.localScale;
            m_HasOriginalScale = true;
        }
        textTransform.localScale = m_OriginalScale;
        Renderer textRenderer = m_TextMesh.GetComponent<Renderer>();
        if (m_MaxWidth > 0f && textRenderer != null)
        {
            float width = textRenderer.bounds.size.x;
            if (width > m_MaxWidth)
            {
                textTransform.localScale = m_OriginalScale * (m_MaxWidth / width);
            }
        }
    }
}
