using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Pelremex.Component.Basic.Tooltip;
using Pelremex.Entities.Basic.Static.Extensions;
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Layout
{
    /// <summary>
    /// Swatch palette and light/dark/auto mode selector. Give it the current
    /// theme and mode, and it offers the color swatches and the mode toggle.
    /// </summary>
    public class PelremexThemeSwitcher : ComponentBase
    {
        /// <summary>The scope attribute that ties the markup to the component's isolated styles.</summary>
        private const string ScopeAttribute = "b-ujagbkiymc";

        /// <summary>The full palette, each theme with its fixed browser color.</summary>
        private static readonly (PelremexTheme Theme, string Color)[] AllThemes =
        {
            (PelremexTheme.Yellow, "#facc15"),
            (PelremexTheme.Orange, "#f97316"),
            (PelremexTheme.Red, "#e11d48"),
            (PelremexTheme.Green, "#16a34a"),
            (PelremexTheme.Blue, "#2563eb"),
            (PelremexTheme.Purple, "#9333ea"),
        };

        /// <summary>The swatches to show, each with its fixed browser color and localized label.</summary>
        private IEnumerable<(PelremexTheme Theme, string Color, string Label)> Themes =>
            AllThemes
                .Where(t => Colors == null || Colors.Contains(t.Theme))
                .Select(t => (t.Theme, t.Color, LabelOf(t.Theme)));

        [Inject]
        private NavigationManager navigationManager { get; set; }

        [Inject]
        private PelremexJSInterop jsI { get; set; }

        [Inject]
        private IJSRuntime js { get; set; }

        /// <summary>The active palette.</summary>
        [Parameter]
        public PelremexTheme Theme { get; set; }

        /// <summary>Raised when the user picks a swatch.</summary>
        [Parameter]
        public EventCallback<PelremexTheme> ThemeChanged { get; set; }

        /// <summary>The active mode: light, dark, or auto (follow the system).</summary>
        [Parameter]
        public PelremexThemeMode Mode { get; set; }

        /// <summary>Raised when the user picks a mode.</summary>
        [Parameter]
        public EventCallback<PelremexThemeMode> ModeChanged { get; set; }

        /// <summary>
        /// The swatches to offer. <c>null</c> (the default) offers every theme;
        /// leave the rest out to keep the options focused.
        /// </summary>
        [Parameter]
        public IEnumerable<PelremexTheme> Colors { get; set; }

        /// <summary>
        /// Whether to allow <see cref="PelremexTheme.Custom"/>. It shows its own
        /// trailing swatch — a native color picker rendered as a swatch — after
        /// the palette's fixed <see cref="AllThemes"/>.
        /// </summary>
        [Parameter]
        public bool AllowCustomColor { get; set; }

        /// <summary>The custom color as a hex string.</summary>
        [Parameter]
        public string CustomColor { get; set; }

        /// <summary>Raised when the user picks a custom color.</summary>
        [Parameter]
        public EventCallback<string> CustomColorChanged { get; set; }

        /// <summary>Extra CSS classes for the outer element.</summary>
        [Parameter]
        public string Class { get; set; }

        /// <summary>
        /// Drives only the custom swatch's selected class; palette swatches check Theme directly.
        /// </summary>
        private bool IsCustomSelected => Theme == PelremexTheme.Custom;

        /// <summary>Whether to allow <see cref="PelremexThemeMode.Auto"/>. On by default.</summary>
        [Parameter]
        public bool AllowAuto { get; set; } = true;

        /// <summary>Whether to show the color swatches.</summary>
        [Parameter]
        public bool ShowColors { get; set; } = true;

        /// <summary>Whether to show the mode selector.</summary>
        [Parameter]
        public bool ShowMode { get; set; } = true;

        /// <summary>Whether the swatches and the mode selector show tooltips.</summary>
        [Parameter]
        public bool ShowTooltips { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // A null Class concatenates as empty, leaving only the base class and a trailing
            // space.
            builder.AddAttribute(1, "class", "aui-theme-switcher " + Class);
            // Every element rendered here carries the scope attribute by hand, since render-tree
            // code gets none automatically; leaving it off an element drops that element's
            // isolated styles.
            builder.AddAttribute(2, ScopeAttribute);

            if (ShowColors)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "aui-theme-swatches");
                builder.AddAttribute(5, "role", "group");
                builder.AddAttribute(6, "aria-label", PelremexText.ThemeColor);
                builder.AddAttribute(7, ScopeAttribute);

                // One sequence number serves every loop pass; Blazor tells the swatches apart by
                // position, which stays stable as long as the palette order is fixed.
                foreach (var (theme, color, label) in Themes)
                {
                    builder.AddContent(8, WithTooltip(label, Swatch(theme, color, label)));
                }

                // The custom picker always comes after the palette, whether or not Colors lists
                // Custom, since the palette holds only the fixed themes.
                if (AllowCustomColor)
                {
                    builder.AddContent(9, WithTooltip(PelremexText.ColorCustom, CustomSwatch));
                }

                builder.CloseElement();
            }

            if (ShowMode)
            {
                builder.OpenComponent<SetOutline>(10);
                builder.AddComponentParameter(11, "Mode", Mode);
                builder.AddComponentParameter(12, "AllowAuto", AllowAuto);
                builder.AddComponentParameter(13, "Inline", true);
                builder.AddComponentParameter(14, "ShowTooltip", ShowTooltips);
                // The callback targets this component, so after a mode change this switcher
                // re-renders along with the host.
                builder.AddComponentParameter(15, "OnChange", EventCallback.Factory.Create<PelremexThemeMode>(this, SelectMode));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>The localized label of a theme.</summary>
        private static string LabelOf(PelremexTheme theme) => theme switch
        {
            PelremexTheme.Orange => PelremexText.ColorOrange,
            PelremexTheme.Red => PelremexText.ColorRed,
            PelremexTheme.Green => PelremexText.ColorGreen,
            PelremexTheme.Blue => PelremexText.ColorBlue,
            PelremexTheme.Purple => PelremexText.ColorPurple,
            PelremexTheme.Custom => PelremexText.ColorCustom,
            _ => PelremexText.ColorYellow,
        };

        /// <summary>
        /// Wraps a swatch (or the custom picker) in a tooltip that shows the
        /// swatch's label, unless <see cref="ShowTooltips"/> is off.
        /// </summary>
        private RenderFragment WithTooltip(string label, RenderFragment content) => __builder =>
        {
            // With tooltips off the content is added bare, so markup and sequence numbers differ
            // between the two branches.
            if (ShowTooltips)
            {
                __builder.OpenComponent<PelremexTooltip>(16);
                __builder.AddComponentParameter(17, "Text", label);
                __builder.AddComponentParameter(18, "Placement", PelremexTooltipPlacement.Bottom);
                __builder.AddComponentParameter(19, "ChildContent", (RenderFragment)(inner => inner.AddContent(20, content)));
                __builder.CloseComponent();
                // Returning here keeps the bare content below from being added a second time.
                return;
            }

            __builder.AddContent(21, content);
        };

        private RenderFragment Swatch(PelremexTheme theme, string color, string label) => __builder =>
        {
            __builder.OpenElement(22, "button");
            __builder.AddAttribute(23, "type", "button");
            __builder.AddAttribute(24, "class", "aui-swatch");
            __builder.AddAttribute(25, "style", "--aui-swatch: " + color);
            __builder.AddAttribute(26, "aria-label", label);
            // The pressed state compares against the current Theme, so with Custom active no
            // palette swatch reads as pressed.
            __builder.AddAttribute(27, "aria-pressed", theme == Theme ? "true" : "false");
            __builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectTheme(theme)));
            __builder.AddAttribute(29, ScopeAttribute);
            __builder.CloseElement();
        };

        /// <summary>
        /// Render the custom color picker.
        /// </summary>
        private RenderFragment CustomSwatch => __builder =>
        {
            __builder.OpenElement(30, "label");
            // A null in the concatenation adds nothing, so an unselected custom swatch ends in a
            // trailing space, which the class list ignores.
            __builder.AddAttribute(31, "class", "aui-swatch aui-swatch--custom " + (IsCustomSelected ? "is-selected" : null));
            // The swatch fill is set only for a valid hex; otherwise the style attribute is left
            // off and the stylesheet default applies.
            __builder.AddAttribute(32, "style", CustomColor.IsHexColor() ? $"--aui-swatch: {CustomColor.NormalizeHexColor()}" : null);
            __builder.AddAttribute(33, ScopeAttribute);
            __builder.OpenElement(34, "input");
            __builder.AddAttribute(35, "type", "color");
            __builder.AddAttribute(36, "aria-label", PelremexText.ColorCustom);
            // A color input needs a valid value, so a fallback is shown while CustomColor is unset
            // or not a usable hex; the fallback is not raised to the host until the user picks a
            // color.
            __builder.AddAttribute(37, "value", CustomColor.NormalizeHexColor() ?? "#0ea5e9");
            __builder.AddAttribute(38, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SelectCustomColor));
            __builder.AddAttribute(39, ScopeAttribute);
            __builder.CloseElement();
            __builder.CloseElement();
        };

        /// <summary>Choose a swatch, emitting it so the host can restyle the page.</summary>
        private async Task SelectTheme(PelremexTheme theme)
        {
            // Clicking the active swatch raises nothing, so hosts see ThemeChanged only on a real
            // change.
            if (theme == Theme)
            {
                return;
            }

            // The field is set locally so aria-pressed updates at once, even if the host does not
            // bind Theme back; a later parent render overwrites it with the bound value.
            Theme = theme;

            await ThemeChanged.InvokeAsync(theme);
        }

        /// <summary>
        /// Apply a picked color, normalizing the hex first so no off-spec value is
        /// applied, then select the custom theme if it isn't selected yet.
        /// </summary>
        private async Task SelectCustomColor(ChangeEventArgs e)
        {
            // A missing or non-string value and anything the normalizer rejects come back null and
            // are dropped, so neither the stored color nor the theme changes.
            var hex = (e.Value as string).NormalizeHexColor();

            if (hex == null)
            {
                return;
            }

            // The color is stored and raised before the theme switch, so a host handling
            // ThemeChanged already holds the new custom color.
            CustomColor = hex;

            await CustomColorChanged.InvokeAsync(hex);

            // Picking a color while Custom is active raises only CustomColorChanged; ThemeChanged
            // fires once, on the switch to Custom.
            if (Theme != PelremexTheme.Custom)
            {
                Theme = PelremexTheme.Custom;

                await ThemeChanged.InvokeAsync(PelremexTheme.Custom);
            }
        }

        /// <summary>Choose a mode, emitting it so the host can restyle the page.</summary>
        private async Task SelectMode(PelremexThemeMode mode)
        {
            // Unlike SelectTheme there is no equality check, so ModeChanged is raised on every
            // pick the mode selector reports.
            Mode = mode;

            await ModeChanged.InvokeAsync(mode);
        }
    }
}
