using UnityEngine;

public class MixtureLayer : MonoBehaviour
{
	#region Variables / Properties

	public bool m_CanTintChange = true;

	public float m_RotationScale = 1;
	public float m_LightnessAmount;

	protected Renderer m_Renderer;

	public string m_ID = string.Empty;

	#endregion

	#region Getters & Setters

	public Color Tint
	{
		get
		{
			// White stands in when no renderer, material or _BaseColor exists, so callers always
			// get a usable colour.
			return (m_Renderer == null || m_Renderer.material == null || !m_Renderer.material.HasProperty("_BaseColor")) ? Color.white : m_Renderer.material.GetColor("_BaseColor");
		}
		set
		{
			if (m_Renderer != null)
			{
				// NOTE: tint shader uses its own color (_Color) and is multiplied over the _BaseColor
				if (m_Renderer.material.HasProperty("_BaseColor"))
				{
					// We want the _Color to only accept alpha changes, so we set it to white as multiplication against the _BaseColor would otherwise distort the value
					m_Renderer.material.SetColor("_Color", new Color(1, 1, 1, value.a));
                    // _Color & _BaseColor *product* should produce the same result as value, since we don't want to lose the alpha info
                    
                    m_Renderer.material.SetColor("_BaseColor", value);
					// Highlight and outline are derived from the tint, so a single assignment
					// retints the whole layer.
					m_Renderer.material.SetColor("_HighlightColor", value.Lighten(0.2f));
					m_Renderer.material.SetColor("_OutlineColor", value.Darken(0.2f));
				}
				else if (m_Renderer.material.HasProperty("_Color"))
				{
					m_Renderer.material.SetColor("_Color", value);
                }
			}
		}
	}

	#endregion

	#region Main Methods

	protected virtual void Awake ()
	{
		m_Renderer = GetComponent<Renderer>();
	}

	#endregion
}
