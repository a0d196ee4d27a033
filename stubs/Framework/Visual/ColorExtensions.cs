// Stand-in for the studio framework's ColorExtensions: lighter and darker shades of a colour (lightness moved in HSL space).
using UnityEngine;

public static class ColorExtensions
{
    /// <summary>The colour with its HSL lightness raised by <paramref name="amount"/> (0 to 1); alpha is kept.</summary>
    public static Color Lighten(this Color color, float amount)
    {
        return ShiftLightness(color, amount);
    }

    /// <summary>The colour with its HSL lightness lowered by <paramref name="amount"/> (0 to 1); alpha is kept.</summary>
    public static Color Darken(this Color color, float amount)
    {
        return ShiftLightness(color, -amount);
    }

    private static Color ShiftLightness(Color color, float amount)
    {
        Vector3 hsl = HSLUtility.ToHSL(color);
        hsl.z = Mathf.Clamp01(hsl.z + amount);
        Color shifted = HSLUtility.FromHSL(hsl);
        shifted.a = color.a;
        return shifted;
    }
}
