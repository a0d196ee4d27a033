// Stand-in for the studio framework's TextArea: lays text out word by word as TextMesh objects on lines that wrap at the width of a bounds renderer.
using System.Collections.Generic;
using UnityEngine;

public class TextArea : MonoBehaviour
{
    [SerializeField]
    protected string m_Text = string.Empty;
    [SerializeField]
    protected GameObject m_NormalTextPrefab;
    [SerializeField]
    protected GameObject m_BoldTextPrefab;
    [SerializeField]
    protected Color m_LetterColor = Color.black;
    [SerializeField]
    protected float m_CharacterSize = 1f;
    [SerializeField]
    protected float m_LineHeight = 1f;
    [SerializeField]
    protected float m_WordSpacing;
    /// <summary>The renderer whose width the lines wrap at, and whose centre centred lines sit on.</summary>
    [SerializeField]
    protected Renderer m_TextBounds;
    /// <summary>Custom objects placed in the text with "#N".</summary>
    [SerializeField]
    protected GameObject[] m_TextObjects;
    [SerializeField]
    protected float m_TextObjectOffsetY;
    [SerializeField]
    protected bool m_AlignCenter;
    [SerializeField]
    protected Vector3 boldTextOffset;
    [SerializeField]
    protected Shader m_ClippingShader;
    [SerializeField]
    protected Shader m_TextClippingShader;

    protected List<GameObject> m_TextMeshes;
    protected List<string> m_Words;
    protected int m_LineCount;

    private readonly List<GameObject> m_Lines = new List<GameObject>();

    protected virtual void Start()
    {
        Build();
    }

    /// <summary>Lays the words of m_Text out, wrapping whole words to a new line.</summary>
    protected virtual void Build()
    {
        m_Text = ParseAndReplaceText(m_Text);
        if (m_TextMeshes != null)
        {
            foreach (GameObject textMesh in m_TextMeshes)
            {
                Destroy(textMesh);
            }
        }
        m_TextMeshes = new List<GameObject>();
        m_Words = new List<string>(m_Text.Split(' ', '\n'));

        int lineNumber = 0;
        float pointer = 0f;
        m_LineCount++;
        GameObject lineObject = NewLine(lineNumber);
        foreach (string word in m_Words)
        {
            GameObject wordObject = Instantiate(m_NormalTextPrefab);
            TextMesh textMesh = wordObject.GetComponent<TextMesh>();
            textMesh.text = word;
            textMesh.renderer.material.color = m_LetterColor;
            wordObject.transform.parent = lineObject.transform;
            wordObject.transform.localScale = Vector3.one * m_CharacterSize;
            float width = textMesh.renderer.bounds.extents.x * 2f;
            if (pointer > 0f && m_TextBounds != null && pointer + width > m_TextBounds.bounds.extents.x * 2f)
            {
                lineNumber--;
                m_LineCount++;
                lineObject = NewLine(lineNumber);
                wordObject.transform.parent = lineObject.transform;
                pointer = GetLineBreakIndentation();
            }
            wordObject.transform.localPosition = new Vector3(pointer, lineNumber * m_LineHeight, 0f);
            pointer += width + m_WordSpacing;
            SetClippingShaderOnTextChildren(wordObject);
            m_TextMeshes.Add(wordObject);
        }

        if (m_AlignCenter)
        {
            AlignCenter();
        }
    }

    /// <summary>Indent of a line started by wrapping.</summary>
    protected virtual float GetLineBreakIndentation()
    {
        return 0f;
    }

    /// <summary>A new, empty line object under the text area.</summary>
    protected GameObject NewLine(int lineNumber)
    {
        GameObject line = new GameObject("Line" + lineNumber);
        line.transform.parent = transform;
        line.transform.localPosition = Vector3.zero;
        line.transform.localScale = Vector3.one;
        m_Lines.Add(line);
        return line;
    }

    /// <summary>Turns the written escape "\n" of localized text into a real line feed.</summary>
    protected string ParseAndReplaceText(string text)
    {
        return string.IsNullOrEmpty(text) ? string.Empty : text.Replace("\\n", "\n");
    }

    /// <summary>Centres each line horizontally on the text bounds (or on the text area).</summary>
    protected void AlignCenter()
    {
        float centre = m_TextBounds != null ? m_TextBounds.bounds.center.x : transform.position.x;
        foreach (GameObject line in m_Lines)
        {
            if (line == null)
            {
                continue;
            }
            Renderer[] renderers = line.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                continue;
            }
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (Renderer lineRenderer in renderers)
            {
                min = Mathf.Min(min, lineRenderer.bounds.min.x);
                max = Mathf.Max(max, lineRenderer.bounds.max.x);
            }
            line.transform.position += new Vector3(centre - (min + max) * 0.5f, 0f, 0f);
        }
    }

    /// <summary>Puts the clipping shader on every renderer of a placed object.</summary>
    protected void SetClippingShaderOnChildren(GameObject placedObject)
    {
        if (m_ClippingShader == null)
        {
            return;
        }
        foreach (Renderer childRenderer in placedObject.GetComponentsInChildren<Renderer>(true))
        {
            childRenderer.material.shader = m_ClippingShader;
        }
    }

    /// <summary>Puts the text clipping shader on every text of a placed word.</summary>
    protected void SetClippingShaderOnTextChildren(GameObject placedWord)
    {
        if (m_TextClippingShader == null)
        {
            return;
        }
        foreach (TextMesh textMesh in placedWord.GetComponentsInChildren<TextMesh>(true))
        {
            Renderer textRenderer = textMesh.GetComponent<Renderer>();
            if (textRenderer != null)
            {
                textRenderer.material.shader = m_TextClippingShader;
            }
        }
    }
}
