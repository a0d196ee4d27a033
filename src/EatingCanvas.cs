using UnityEngine;

/// <summary>
/// The canvas the child rubs to eat the food: once enabled on the food's renderer, its texture is
/// the food's mask, full at first, and each stroke erases a bite of it. Strokes are passed to its
/// evaluation like any RevealingCanvas, which tells when the food is eaten.
/// </summary>
public class EatingCanvas : RevealingCanvas
{
	/// <summary>
	/// Puts the canvas on the food object's renderer (when it has one), fills it and lets the child
	/// eat.
	/// </summary>
	public void Enable(GameObject foodObject)
	{
		Renderer foodRenderer = (foodObject != null) ? foodObject.GetComponent<Renderer>() : null;
		if (foodRenderer != null)
		{
			m_Renderer = foodRenderer;
		}
		if (m_CanvasTexture == null)
		{
			m_CanvasTexture = CreateCustomCanvasTexture(m_CanvasSize, m_CanvasSize);
		}
		CanvasTexture = m_CanvasTexture;
		m_BrushMode = eBrushMode.ERASE;
		Clear(Color.white);
		gameObject.SetActive(true);
		IsEnabled = true;
	}
}
