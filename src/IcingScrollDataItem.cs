/*
 * A tray item that carries the inline and outline colours applied to icing brushes and canvases.
 */
using UnityEngine;

public class IcingScrollDataItem : DraggableScrollDataItem
{
    public Color m_InlineColor;
    public Color m_OutlineColor;
}
