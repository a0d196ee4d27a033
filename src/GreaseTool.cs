/*
 * A revealing tool that holds the revealing canvases it works on, assigned from outside through
 * Canvas.
 */
using UnityEngine;

public class GreaseTool : RevealingTool
{
	protected RevealingCanvas[] m_Canvas;

	public RevealingCanvas[] Canvas { get { return m_Canvas;} set { m_Canvas = value;} }
}
