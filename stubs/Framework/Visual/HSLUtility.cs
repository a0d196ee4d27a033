// Stand-in for the studio framework's HSLUtility: colour mixing in hue/saturation/lightness space.
using UnityEngine;

public static class HSLUtility
{
    /// <summary>
    /// The colour <paramref name="ratio"/> of the way from <paramref name="from"/> to <paramref name="to"/>, mixed in HSL:
    /// hue turns the short way round (a grey takes the other colour's hue), saturation, lightness and alpha blend linearly.
    /// </summary>
    public static Color AverageColor(Color from, Color to, float ratio)
    {
        ratio = Mathf.Clamp01(ratio);
        Vector3 a = ToHSL(from);
        Vector3 b = ToHSL(to);
        if (a.y <= 0f)
        {
            a.x = b.x;
        }
        else if (b.y <= 0f)
        {
            b.x = a.x;
        }
        float hueDelta = b.x - a.x;
        if (hueDelta > 0.5f)
        {
            hueDelta -= 1f;
        }
        else if (hueDelta < -0.5f)
        {
            hueDelta += 1f;
        }
        float hue = a.x + hueDelta * ratio;
        hue -= Mathf.Floor(hue);
        Color mixed = FromHSL(new Vector3(hue, Mathf.Lerp(a.y, b.y, ratio), Mathf.Lerp(a.z, b.z, ratio)));
        mixed.a = Mathf.Lerp(from.a, to.a, ratio);
        return mixed;
    }

    /// <summary>Hue, saturation and lightness (each 0 to 1) of a colour.</summary>
    internal static Vector3 ToHSL(Color color)
    {
        float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
        float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
        float lightness = (max + min) * 0.5f;
        if (max == min)
        {
            return new Vector3(0f, 0f, lightness);
        }
        float delta = max - min;
        float saturation = lightness > 0.5f ? delta / (2f - max - min) : delta / (max + min);
        float hue;
        if (max == color.r)
        {
            hue = (color.g - color.b) / delta + (color.g < color.b ? 6f : 0f);
        }
        else if (max == color.g)
        {
            hue = (color.b - color.r) / delta + 2f;
        }
        else
        {
            hue = (color.r - color.g) / delta + 4f;
        }
        return new Vector3(hue / 6f, saturation, lightness);
    }

    /// <summary>The opaque colour of a hue, saturation and lightness (each 0 to 1).</summary>
    internal static Color FromHSL(Vector3 hsl)
    {
        float hue = hsl.x;
        float saturation = hsl.y;
        float lightness = hsl.z;
        if (saturation <= 0f)
        {
            return new Color(lightness, lightness, lightness, 1f);
        }
        float q = lightness < 0.5f ? lightness * (1f + saturation) : lightness + saturation - lightness * saturation;
        float p = 2f * lightness - q;
        return new Color(HueToChannel(p, q, hue + 1f / 3f), HueToChannel(p, q, hue), HueToChannel(p, q, hue - 1f / 3f), 1f);
    }

    private static float HueToChannel(float p, float q, float t)
    {
        if (t < 0f)
        {
            t += 1f;
        }
        if (t > 1f)
        {
            t -= 1f;
        }
        if (t < 1f / 6f)
        {
            return p + (q - p) * 6f * t;
        }
        if (t < 0.5f)
        {
            return q;
        }
        if (t < 2f / 3f)
        {
            return p + (q - p) * (2f / 3f - t) * 6f;
        }
        return p;
    }
}
