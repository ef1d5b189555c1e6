// Extension methods of Pelremex.Entities.Basic, the maker's entity package that this library uses
// and that is not published with it.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Pelremex.Entities.Basic.Enums;
using Pelremex.Entities.Basic.UI;

namespace Pelremex.Entities.Basic.Static.Extensions;

public static class PelremexExtensions
{
    private static readonly Regex HexColor = new("^#([0-9a-fA-F]{3}|[0-9a-fA-F]{6})$", RegexOptions.Compiled);
    private static readonly Regex HtmlTag = new("<[^>]*>", RegexOptions.Compiled);
    private static readonly string[] SizeUnits = ["B", "KB", "MB", "GB", "TB"];

    /// <summary>The CSS class of a modal width, e.g. "pelremex-width-w65".</summary>
    public static string GetClassCSSPelremexWidth(this PelremexWidth width)
        => "pelremex-width-" + width.ToString().ToLowerInvariant();

    /// <summary>The HTML type attribute: "submit", "button" or "reset".</summary>
    public static string GetButtonType(this ButtonType type)
        => type.ToString().ToLowerInvariant();

    /// <summary>The CSS class of a button style, e.g. "pelremex-btn-success" or "pelremex-btn-success-outline".</summary>
    public static string GetButtonStyle(this PelremexStyle style, bool outline)
        => "pelremex-btn-" + style.ToString().ToLowerInvariant() + (outline ? "-outline" : string.Empty);

    /// <summary>The colour name of a theme: "yellow" … "custom".</summary>
    public static string GetThemeColor(this PelremexTheme theme)
        => theme.ToString().ToLowerInvariant();

    /// <summary>The layout class of a theme and mode, e.g. "yellow-white-mode" or "yellow-dark-mode".</summary>
    public static string GetThemeStyle(this PelremexTheme theme, bool light)
        => theme.GetThemeColor() + (light ? "-white-mode" : "-dark-mode");

    /// <summary>Whether the text is a #rgb or #rrggbb colour.</summary>
    public static bool IsHexColor(this string? text)
        => text is not null && HexColor.IsMatch(text.Trim());

    /// <summary>The colour as lower-case #rrggbb, or null when the text is not a colour.</summary>
    public static string? NormalizeHexColor(this string? text)
    {
        if (!text.IsHexColor())
            return null;

        var hex = text!.Trim().ToLowerInvariant();
        return hex.Length == 4
            ? string.Concat("#", hex[1], hex[1], hex[2], hex[2], hex[3], hex[3])
            : hex;
    }

    public static string RemoveHtmlTags(this string text)
        => HtmlTag.Replace(text ?? string.Empty, string.Empty);

    /// <summary>
    /// The form both sides of a search are compared in: trimmed, lower case and without accents,
    /// so " Árbol" and "arbol" give the same key.
    /// </summary>
    public static string ToSearchKey(this string text)
    {
        var decomposed = (text ?? string.Empty).Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
        var key = new StringBuilder(decomposed.Length);

        foreach (var c in decomposed)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                key.Append(c);
        }

        return key.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>A byte count in the largest fitting unit, e.g. 1572864 with 1 decimal gives "1.5 MB".</summary>
    public static string ToFileSize(this long bytes, int decimals)
    {
        double size = bytes;
        var unit = 0;

        while (Math.Abs(size) >= 1024 && unit < SizeUnits.Length - 1)
        {
            size /= 1024;
            unit++;
        }

        return Math.Round(size, decimals).ToString(CultureInfo.InvariantCulture) + " " + SizeUnits[unit];
    }

    /// <summary>A size in the given unit as bytes, e.g. 5 MegaByte gives 5242880.</summary>
    public static long ToBytes(this long value, TypeStorage unit)
        => value * (1L << (10 * (int)unit));

    /// <summary>
    /// Whether the file's extension is in the list, ignoring case; a null or empty list allows
    /// every file.
    /// </summary>
    public static bool IsAllowedExtension(this string fileName, List<string>? extensions)
        => extensions is null || extensions.Count == 0
           || extensions.Contains(Path.GetExtension(fileName), StringComparer.OrdinalIgnoreCase);

    public static string JoinText(this IEnumerable<string> texts, string separator)
        => string.Join(separator, texts);
}
