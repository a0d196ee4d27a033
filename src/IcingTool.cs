/*
 * A revealing tool with a tool kind, bag or pen, and a brush colour. Here SetBrushColor only
 * stores the colour and leaves the swap flag for subclasses.
 */
using UnityEngine;

public class IcingTool : RevealingTool
{
    #region Enums
    public enum eIcingTool
    {
        IcingBag,
        IcingPen
    }
    #endregion

    #region Members

    public eIcingTool m_IcingTool;
    public Color m_BrushColor;

	#endregion

	public virtual void SetBrushColor(Color color, bool isSwapProgressive = true)
	{
		m_BrushColor = color;
	}
}
