/*
 * Maps a world point on the canvas to integer texture coordinates, and sets a top clipping value
 * on the renderer's material.
 */
using UnityEngine;

public class SlushCanvas : Canvas
{
	public Collider2D m_Collider2D;
	
	protected Vector3 m_ScreenPosition = Vector3.zero;
	protected Vector3 m_TexturePosition = Vector3.zero;

	/// <summary>
	/// Gives (0,0) and false when the renderer, texture or collider is missing or the point is
	/// outside the collider. Otherwise the point's fraction across the renderer bounds is scaled by
	/// texture size and tiling, then floored. Example: bounds from x 0 to x 2, point x 0.5, width
	/// 256 and scale 1 give 0.25 × 256 = 64.
	/// </summary>
	public Vector2 ToTexturePosition(Vector2 targetPosition, ref bool isInsideTexture)
	{
		isInsideTexture = false;
		m_TexturePosition.x = 0f;
		m_TexturePosition.y = 0f;

		if(m_Renderer != null && 
		   m_CanvasTexture != null && 
		   m_Collider2D != null && 
		   m_Collider2D.OverlapPoint(targetPosition))
		{
			isInsideTexture = true;

			float xPercent = Mathf.Clamp01((targetPosition.x - m_Renderer.bounds.min.x) / m_Renderer.bounds.size.x);
			float yPercent = Mathf.Clamp01((targetPosition.y - m_Renderer.bounds.min.y) / m_Renderer.bounds.size.y);

			m_TexturePosition.x = Mathf.FloorToInt(xPercent * m_CanvasTexture.width * m_Renderer.material.mainTextureScale.x);
			m_TexturePosition.y = Mathf.FloorToInt(yPercent * m_CanvasTexture.height * m_Renderer.material.mainTextureScale.y);
		}

		return m_TexturePosition;
	}

	public void SetClippingTopPosition(float position)
	{
		if(m_Renderer != null && m_Renderer.material.HasProperty("_PositionTop"))
		{
			// The value is set only if the material's shader declares this property.
			m_Renderer.material.SetFloat("_PositionTop", position);
		}
	}
}
