/*
 * Scroll list entry carrying the brush texture and scale for a sprinkles choice.
 */
using UnityEngine;

public class SprinklesDataItem : DraggableScrollDataItem
{
	public Texture2D 	m_BrushTexture;
	public float		m_BrushScale = 1f;
}
