using UnityEngine;

/// <summary>
/// Sits on a greyscale challenge icon (a dynamic order category whose requests are colours) and
/// tints the icon with the requested colour from the game palette.
/// </summary>
public class ChallengeColorApplier : MonoBehaviour
{
    private const string FOOD_COLORING = "FoodColoring";
    private const string GLITTER = "Glitter";

    /// <summary>
    /// Renderers to tint; when empty, every renderer under this object is tinted.
    /// </summary>
    [SerializeField]
    protected Renderer[] m_RenderersToTint;

    /// <summary>
    /// Tints the icon with the palette colour named by the request value. The value may be a
    /// palette key ("Red"), a food colouring id ("FoodColoringRed") or a glitter id ("RedGlitter").
    /// An unknown colour leaves the icon greyscale.
    /// </summary>
    public void OverrideApplyColor(string colorValue)
    {
        string colorName = GetColorName(colorValue);

        if (string.IsNullOrEmpty(colorName) || !GameConstants.GAME_COLORS.ContainsKey(colorName))
        {
            Debug.LogWarning("ChallengeColorApplier: no palette colour for " + colorValue, gameObject);
            return;
        }

        ColorPalette palette = GameConstants.GAME_COLORS[colorName];

        Renderer[] renderers = (m_RenderersToTint != null && m_RenderersToTint.Length > 0) ? m_RenderersToTint : GetComponentsInChildren<Renderer>(true);

        foreach (Renderer iconRenderer in renderers)
        {
            if (iconRenderer == null || iconRenderer.material == null)
            {
                continue;
            }

            Material material = iconRenderer.material;

            if (material.HasProperty("_BaseColor"))
            {
                material.SetColor("_HighlightColor", palette.m_ColourHighlight);
                material.SetColor("_BaseColor", palette.m_ColourBase);
                material.SetColor("_OutlineColor", palette.m_ColourOutline);
            }
            else
            {
                material.SetColor("_Color", palette.m_ColourBase);
            }
        }
    }

    private static string GetColorName(string colorValue)
    {
        if (string.IsNullOrEmpty(colorValue))
        {
            return colorValue;
        }

        string colorName = colorValue;

        if (colorName.StartsWith(FOOD_COLORING))
        {
            colorName = colorName.Substring(FOOD_COLORING.Length);
        }

        if (colorName.Contains(GLITTER))
        {
            colorName = colorName.Substring(0, colorName.IndexOf(GLITTER));
        }

        return colorName;
    }
}
