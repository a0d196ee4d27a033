using UnityEngine;

/// <summary>
/// Drawing canvas of the lunchbox (the drawing and its glitter mask). Besides the touch painting
/// of TouchableCanvas it keeps the id of the colour in use and switches its material between the
/// plain colours, glitter and heart shaders, whose highlight, base and outline colours it sets.
/// </summary>
public class LunchboxCanvas : TouchableCanvas
{
	private const string HIGHLIGHT_COLOR_PROPERTY = "_HighlightColor";
	private const string BASE_COLOR_PROPERTY = "_BaseColor";
	private const string OUTLINE_COLOR_PROPERTY = "_OutlineColor";

	/// <summary>
	/// Id of the colour (tray item) being drawn with, or the eraser's mode name.
	/// </summary>
	public string m_ColorID = string.Empty;

	[SerializeField]
	private string m_ColorsModeShaderName = "Budge Studios/Lunchbox Canvas Colours";
	[SerializeField]
	private string m_GlitterModeShaderName = "Budge Studios/Lunchbox Canvas Glitter";
	[SerializeField]
	private string m_HeartModeShaderName = "Budge Studios/Lunchbox Canvas Heart";

	public void SetColorsModeShader()
	{
		SetShader(m_ColorsModeShaderName);
	}

	public void SetGlitterModeShader()
	{
		SetShader(m_GlitterModeShaderName);
	}

	public void SetHeartModeShader()
	{
		SetShader(m_HeartModeShaderName);
	}

	public void SetColors(Color highlightColor, Color baseColor, Color outlineColor)
	{
		if (m_Renderer != null)
		{
			m_Renderer.material.SetColor(HIGHLIGHT_COLOR_PROPERTY, highlightColor);
			m_Renderer.material.SetColor(BASE_COLOR_PROPERTY, baseColor);
			m_Renderer.material.SetColor(OUTLINE_COLOR_PROPERTY, outlineColor);
		}
	}

	/// <summary>
	/// Applies the painted pixels and shows the texture again, so a copy of CanvasTexture holds
	/// everything drawn so far.
	/// </summary>
	public void RefreshTexture()
	{
		UpdateCanvasTexture();
		if (m_Renderer != null && m_CanvasTexture != null)
		{
			m_Renderer.material.mainTexture = m_CanvasTexture;
		}
	}

	/// <summary>
	/// The material keeps its textures (the canvas and the shape mask) when its shader changes.
	/// </summary>
	private void SetShader(string shaderName)
	{
		Shader shader = Shader.Find(shaderName);
		if (m_Renderer != null && shader != null)
		{
			m_Renderer.material.shader = shader;
		}
	}
}
