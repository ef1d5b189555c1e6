// Custom theme colours of Pelremex.Entities.Basic, the maker's entity package that this library
// uses and that is not published with it.
using System.Globalization;
using Pelremex.Entities.Basic.Static.Extensions;

namespace Pelremex.Entities.Basic.Style;

/// <summary>
/// The CSS custom properties of a custom theme colour: the colour itself (--aui-primary) and the
/// text colour that reads best on it (--aui-on-primary).
/// </summary>
public static class PelremexCustomTheme
{
    /// <summary>The properties by name; empty when the text is not a colour.</summary>
    public static Dictionary<string, string> GetVariables(string hex)
    {
        var color = hex.NormalizeHexColor();
        if (color is null)
            return new();

        return new()
        {
            ["--aui-primary"] = color,
            ["--aui-on-primary"] = ReadableText(color)
        };
    }

    /// <summary>The same properties as an inline style, e.g. "--aui-primary: #2563eb; ...".</summary>
    public static string GetStyle(string hex)
        => string.Concat(GetVariables(hex).Select(v => $"{v.Key}: {v.Value}; "));

    /// <summary>Black or white, whichever has the higher contrast with the colour (WCAG).</summary>
    private static string ReadableText(string color)
    {
        double Channel(int start)
        {
            var c = int.Parse(color.AsSpan(start, 2), NumberStyles.HexNumber) / 255.0;
            return c <= 0.03928 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }

        var luminance = 0.2126 * Channel(1) + 0.7152 * Channel(3) + 0.0722 * Channel(5);
        // Contrast with black is (L + 0.05) / 0.05 and with white 1.05 / (L + 0.05); they are equal
        // at L = 0.179.
        return luminance > 0.179 ? "#000000" : "#ffffff";
    }
}
