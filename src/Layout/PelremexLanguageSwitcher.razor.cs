/*
 * Renders a segmented language picker: a labelled group holding an optional globe icon, a sliding
 * thumb span and one button per language code. OnParametersSet copies the Languages parameter, or
 * a default pair, into _languages. BuildRenderTree then reads that array and Value to mark the
 * active button and to publish the option count and selected index as CSS custom properties. A
 * click runs SelectAsync, which updates Value and raises ValueChanged for two-way binding.
 */
using System.Globalization;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Layout;

public class PelremexLanguageSwitcher : ComponentBase
{
    private const string ScopeAttribute = "b-m4cmuv8ojf";

    [Parameter] public IEnumerable<string>? Languages { get; set; }
    [Parameter] public string? Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public bool ShowIcon { get; set; } = true;
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? AriaLabel { get; set; }

    [Inject] private NavigationManager navigationManager { get; set; } = default!;
    [Inject] private PelremexJSInterop jsI { get; set; } = default!;
    [Inject] private IJSRuntime js { get; set; } = default!;

    private string[] _languages = ["es", "en"];

    /// <summary>
    /// FindIndex returns -1 when Value is null or matches no code, and Math.Max clamps that to 0,
    /// so the thumb falls back to the first option. With ["es","en"], Value "EN" gives 1 and Value
    /// "fr" gives 0.
    /// </summary>
    private int SelectedIndex =>
        Math.Max(0, Array.FindIndex(_languages,
            l => string.Equals(l, Value, StringComparison.OrdinalIgnoreCase)));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "aui-lang " + Class);
        builder.AddAttribute(2, "role", "group");
        builder.AddAttribute(3, "aria-label", AriaLabel ?? PelremexText.Language);
        builder.AddAttribute(4, "style",
            "--aui-lang-count:" + _languages.Length.ToString() + "; --aui-lang-index:" + SelectedIndex.ToString());
        builder.AddAttribute(5, ScopeAttribute);

        if (ShowIcon)
        {
            builder.AddMarkupContent(6, "<i class=\"pelremex-globe aui-lang__icon\" aria-hidden=\"true\" b-m4cmuv8ojf></i>");
        }

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "aui-lang__options");
        builder.AddAttribute(9, ScopeAttribute);
        builder.AddMarkupContent(10, "<span class=\"aui-lang__thumb\" aria-hidden=\"true\" b-m4cmuv8ojf></span>");

        foreach (var language in _languages)
        {
            // Matching ignores case, so several codes differing only in case would all be marked
            // active together.
            var isActive = string.Equals(language, Value, StringComparison.OrdinalIgnoreCase);

            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "class", "aui-lang__option " + (isActive ? "is-active" : null));
            builder.AddAttribute(14, "aria-pressed", isActive ? "true" : "false");
            builder.AddAttribute(15, "lang", language);
            builder.AddAttribute(16, "title", NativeName(language));
            builder.AddAttribute(17, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(language)));
            builder.AddAttribute(18, ScopeAttribute);
            builder.AddContent(19, language.ToUpperInvariant());
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // A null Languages falls back to ["es","en"]. An empty sequence renders no buttons and a
        // count of 0.
        _languages = (Languages ?? new[] { "es", "en" }).ToArray();
    }

    private static string NativeName(string code)
    {
        try
        {
            var native = CultureInfo.GetCultureInfo(code).NativeName;
            // Uppercases the first character using that culture's own casing rules, so a name such
            // as "español" becomes "Español". An empty native name or an unknown code yields the
            // raw code.
            return native.Length > 0
                ? char.ToUpper(native[0], CultureInfo.GetCultureInfo(code)) + native[1..]
                : code;
        }
        catch (CultureNotFoundException)
        {
            return code;
        }
    }

    private async Task SelectAsync(string language)
    {
        // Re-clicking the active language returns early, so ValueChanged is not raised for an
        // unchanged value.
        if (string.Equals(language, Value, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Value is assigned locally first, so the new selection renders even when the parent does
        // not bind Value back.
        Value = language;
        await ValueChanged.InvokeAsync(language);
    }
}
