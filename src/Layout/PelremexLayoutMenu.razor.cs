/*
 * Renders a page layout of a top bar, a collapsible left menu and a body, wrapped in two cascading
 * values that pass the theme and the light/dark flag to descendants. OnParametersSet resolves
 * explicit Light or Dark modes. After a render whose theme settings changed, a JavaScript module
 * is imported once and called with those settings, and its returned dark flag drives Auto mode.
 * The script can later call OnSystemModeChanged through a .NET reference, and both paths update
 * state through UpdateMode. Menu toggling and mode selection only raise callbacks, so the parent
 * must supply the new parameter values.
 */
using Pelremex.Component.Basic.Modal;
using Pelremex.Component.Basic.Toast;
using Pelremex.Entities.Basic.Style;
using Pelremex.Entities.Basic.UI;
using Pelremex.Entities.Basic.Static.Extensions;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Layout;

public class PelremexLayoutMenu : ComponentBase, IAsyncDisposable
{
    [Inject] private NavigationManager navigationManager { get; set; }
    [Inject] private PelremexJSInterop jsI { get; set; }
    [Inject] private IJSRuntime js { get; set; }

    /// <summary>
    /// Menu width in pixels used in place of WidthMenu while StatusToggleMenu is false.
    /// </summary>
    private const int CollapsedWidth = 10;
    private static readonly string ModulePath = PelremexModule.Path("./_content/Pelremex.Component.Basic/Layout/PelremexLayoutMenu.razor.js");

    [Parameter] public string Class { get; set; }
    [Parameter] public PelremexTheme Style { get; set; }
    [Parameter] public string CustomColor { get; set; }
    [Parameter] public PelremexThemeMode? Mode { get; set; }
    [Parameter] public bool Outline { get; set; } = true;
    [Parameter] public bool ShowSetMode { get; set; }
    [Parameter] public bool ApplyThemeToDocument { get; set; } = true;
    [Parameter] public bool IncludeServiceHosts { get; set; } = true;
    [Parameter] public bool StatusToggleMenu { get; set; } = true;
    [Parameter] public int WidthMenu { get; set; } = 280;
    [Parameter] public int HeightTop { get; set; } = 56;

    [Parameter] public EventCallback<bool> OnChangeMode { get; set; }
    [Parameter] public EventCallback<PelremexThemeMode> OnChangeThemeMode { get; set; }
    [Parameter] public EventCallback<bool> OnChangeToggleMenu { get; set; }

    [Parameter] public RenderFragment Top { get; set; }
    [Parameter] public RenderFragment Menu { get; set; }
    [Parameter] public RenderFragment Body { get; set; }

    private bool _isDark;
    private string themeStyle = "yellow-white-mode";
    /// <summary>
    /// Key of the last settings sent to JavaScript; it starts null, so the first render always
    /// applies the theme.
    /// </summary>
    private string _appliedTheme;
    private IJSObjectReference _module;
    private DotNetObjectReference<PelremexLayoutMenu> _dotNetRef;

    /// <summary>
    /// An explicit Mode wins; otherwise Outline picks the mode, e.g. Mode null and Outline false
    /// gives Dark.
    /// </summary>
    private PelremexThemeMode EffectiveMode => Mode ?? (Outline ? PelremexThemeMode.Light : PelremexThemeMode.Dark);
    private int CurrentMenuWidth => StatusToggleMenu ? WidthMenu : CollapsedWidth;
    /// <summary>
    /// A Custom theme only takes effect with a hex CustomColor; otherwise no custom style or
    /// variables are emitted.
    /// </summary>
    private bool IsCustom => Style == PelremexTheme.Custom && CustomColor.IsHexColor();

    /// <summary>
    /// With the menu collapsed, HeightTop 56 and no custom theme, this yields "--menu-width: 10px;
    /// --top-height: 56px; " because the null interpolates as empty.
    /// </summary>
    private string RootStyle => $"--menu-width: {CurrentMenuWidth}px; --top-height: {HeightTop}px; {(IsCustom ? PelremexCustomTheme.GetStyle(CustomColor) : null)}";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers restart at 0 in each fragment method, because each builds its own
        // render frame list.
        builder.OpenComponent<CascadingValue<PelremexTheme>>(0);
        builder.AddComponentParameter(1, "Value", Style);
        builder.AddComponentParameter(2, "Name", "ThemeStyle");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildOutlineCascade);
        builder.CloseComponent();
    }

    private void BuildOutlineCascade(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<bool>>(0);
        // Descendants read OutlineMode as true when the layout is light.
        builder.AddComponentParameter(1, "Value", !_isDark);
        builder.AddComponentParameter(2, "Name", "OutlineMode");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildLayout);
        builder.CloseComponent();
    }

    private void BuildLayout(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "astrolui-templete");
        builder.AddAttribute(2, "class", themeStyle + " " + Class);
        builder.AddAttribute(3, "style", RootStyle);
        builder.AddAttribute(4, "data-aui-color", Style.GetThemeColor());
        builder.AddAttribute(5, "data-aui-mode", _isDark ? "dark" : "light");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "id", "cont-pelremex-layout-top");
        builder.AddContent(8, Top);
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "id", "cont-pelremex-layout-left-menu");
        builder.AddAttribute(11, "class", StatusToggleMenu ? null : "is-collapsed");

        builder.OpenElement(12, "button");
        builder.AddAttribute(13, "type", "button");
        builder.AddAttribute(14, "class", "aui-reset-button " + (StatusToggleMenu ? null : "show-anglee"));
        builder.AddAttribute(15, "id", "cont-pelremex-open");
        builder.AddAttribute(16, "aria-label", PelremexText.ToggleMenu);
        builder.AddAttribute(17, "aria-expanded", StatusToggleMenu ? "true" : "false");
        // The click does not flip StatusToggleMenu itself; SetToggleMenu asks the parent to do it.
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetToggleMenu));
        builder.OpenElement(19, "i");
        builder.AddAttribute(20, "class", StatusToggleMenu ? "pelremex-angle-double-left" : "pelremex-angle-double-right");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "menu-content " + (StatusToggleMenu ? null : "is-hidden"));
        builder.AddContent(23, Menu);
        if (ShowSetMode)
        {
            builder.OpenComponent<SetOutline>(24);
            builder.AddComponentParameter(25, "Mode", EffectiveMode);
            // Auto is offered only to consumers of OnChangeThemeMode, since SetMode never reports
            // Auto through the bool OnChangeMode.
            builder.AddComponentParameter(26, "AllowAuto", OnChangeThemeMode.HasDelegate);
            builder.AddComponentParameter(27, "OnChange", EventCallback.Factory.Create<PelremexThemeMode>(this, SetMode));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "id", "cont-pelremex-layout-body");
        builder.AddContent(30, Body);
        builder.CloseElement();

        if (IncludeServiceHosts)
        {
            builder.OpenComponent<PelremexToastHost>(31);
            builder.CloseComponent();
            builder.OpenComponent<PelremexModalHost>(32);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // In Auto mode _isDark is kept, so it holds the last value reported by JavaScript.
        if (EffectiveMode != PelremexThemeMode.Auto)
            _isDark = EffectiveMode == PelremexThemeMode.Dark;

        themeStyle = Style.GetThemeStyle(!_isDark);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Apply only when a relevant parameter changed.
        string key = $"{Style}|{CustomColor}|{EffectiveMode}|{ApplyThemeToDocument}|{HeightTop}";
        // WidthMenu, StatusToggleMenu and Class are not in the key, so toggling the menu
        // re-renders without another JavaScript call.
        if (key == _appliedTheme) return;
        // The key is stored before the call, so a disconnect does not make later renders retry the
        // same settings.
        _appliedTheme = key;

        try
        {
            // The module is imported once and reused for later apply calls and for dispose.
            _module ??= await js.InvokeAsync<IJSObjectReference>("import", ModulePath);
            // The same reference is passed on every apply, which lets the script call
            // OnSystemModeChanged.
            _dotNetRef ??= DotNetObjectReference.Create(this);

            var isDark = await _module.InvokeAsync<bool>(
                "apply",
                Style.GetThemeColor(),
                EffectiveMode.ToString().ToLowerInvariant(),
                ApplyThemeToDocument,
                _dotNetRef,
                HeightTop,
                IsCustom ? PelremexCustomTheme.GetVariables(CustomColor) : null
            );

            // Auto mode follows the mode reported by the system.
            if (EffectiveMode == PelremexThemeMode.Auto && isDark != _isDark)
                UpdateMode(isDark);
        }
        catch (JSDisconnectedException) { }
    }

    /// <summary>
    /// Returns without re-rendering when not in Auto mode or when the reported mode is unchanged.
    /// </summary>
    [JSInvokable]
    public void OnSystemModeChanged(bool isDark)
    {
        if (EffectiveMode == PelremexThemeMode.Auto && isDark != _isDark)
            UpdateMode(isDark);
    }

    private void UpdateMode(bool isDark)
    {
        _isDark = isDark;
        themeStyle = Style.GetThemeStyle(!_isDark);
        // StateHasChanged is needed because callers are outside a UI event handler; the resulting
        // render leaves the key unchanged, so OnAfterRenderAsync returns early instead of looping.
        StateHasChanged();
    }

    /// <summary>
    /// SetMode does not change _isDark; the new mode only takes effect when the parent passes it
    /// back as Mode or Outline.
    /// </summary>
    private async Task SetMode(PelremexThemeMode newMode)
    {
        // Always notify the consumer first.
        if (OnChangeThemeMode.HasDelegate)
            await OnChangeThemeMode.InvokeAsync(newMode);

        // Keep the outline/bool flow for consumers that bind OnChangeMode.
        if (OnChangeMode.HasDelegate && newMode != PelremexThemeMode.Auto)
            await OnChangeMode.InvokeAsync(newMode == PelremexThemeMode.Light);
    }

    /// <summary>
    /// Reports the inverse of the current state, e.g. true becomes false to collapse the menu.
    /// </summary>
    private async Task SetToggleMenu() => await OnChangeToggleMenu.InvokeAsync(!StatusToggleMenu);

    public async ValueTask DisposeAsync()
    {
        try
        {
            if (_module is not null)
            {
                // The script's own cleanup runs before the module reference is released.
                await _module.InvokeVoidAsync("dispose");
                await _module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException) { }
        // The .NET reference is released even when the circuit has already disconnected.
        _dotNetRef?.Dispose();
    }
}
