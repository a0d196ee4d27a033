// Stand-in for the studio framework's ColorPalette: the base, highlight and outline colours of one paint colour.
using UnityEngine;

public class ColorPalette
{
    public Color m_ColourBase;
    public Color m_ColourHighlight;
    public Color m_ColourOutline;

    /// <summary>The highlight comes first (white in every entry of GameConstants.GAME_COLORS), then the base and the
    /// outline. With <paramref name="bytesRange"/> the channels are given 0 to 255 and are scaled to 0 to 1.</summary>
    public ColorPalette(Color colourHighlight, Color colourBase, Color colourOutline, bool bytesRange)
    {
        float scale = bytesRange ? 1f / 255f : 1f;
        m_ColourBase = colourBase * scale;
        m_ColourHighlight = colourHighlight * scale;
        m_ColourOutline = colourOutline * scale;
    }
}
