/*
 * Renders a theme toggle that shows the icon and label of the mode a click would switch to. On
 * click it raises OnChange with that next mode and does not change Mode itself. The cycle goes
 * from Light to Dark, then from Dark to Auto when AllowAuto is set and back to Light otherwise,
 * and any other mode goes to Light. When ShowTooltip is true the button is wrapped in a tooltip
 * placed below it, when it is null the button gets a native title, and when it is false neither is
 * shown.
 */
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Layout;

public class SetOutline : ComponentBase
{
    [Inject] private NavigationManager navigationManager { get; set; }

    [Inject] private PelremexJSInterop jsI { get; set; }

    [Inject] private IJSRuntime js { get; set; }

    [Parameter] public PelremexThemeMode Mode { get; set; }

    [Parameter] public bool AllowAuto { get; set; }

    [Parameter] public EventCallback<PelremexThemeMode> OnChange { get; set; }

    [Parameter] public bool Inline { get; set; }

    [Parameter] public bool? ShowTooltip { get; set; }

    /// <summary>
    /// For example, Dark with AllowAuto false gives Light, so the icon is pelremex-sun and the
    /// label is LightMode.
    /// </summary>
    private PelremexThemeMode NextMode => Mode switch
    {
        PelremexThemeMode.Light => PelremexThemeMode.Dark,
        PelremexThemeMode.Dark => AllowAuto ? PelremexThemeMode.Auto : PelremexThemeMode.Light,
        _ => PelremexThemeMode.Light
    };

    private string NextIcon => NextMode switch
    {
        PelremexThemeMode.Dark => "pelremex-moon-1",
        PelremexThemeMode.Auto => "pelremex-adjust",
        _ => "pelremex-sun"
    };

    private string NextLabel => NextMode switch
    {
        PelremexThemeMode.Dark => PelremexText.DarkMode,
        PelremexThemeMode.Auto => PelremexText.AutoMode,
        _ => PelremexText.LightMode
    };

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (ShowTooltip == true)
        {
            __builder.OpenComponent<Tooltip.PelremexTooltip>(0);
            __builder.AddComponentParameter(1, "Text", NextLabel);
            __builder.AddComponentParameter(2, "Placement", Tooltip.PelremexTooltipPlacement.Bottom);
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
            {
                // The title is null here so the browser's native tooltip does not repeat the
                // tooltip component's text.
                __builder2.AddContent(4, Button(null));
            }));
            __builder.CloseComponent();
            return;
        }

        __builder.AddContent(5, Button(ShowTooltip == null ? NextLabel : null));
    }

    private RenderFragment Button(string? title) => __builder =>
    {
        __builder.OpenElement(6, "button");
        __builder.AddAttribute(7, "type", "button");
        __builder.AddAttribute(8, "class", $"aui-reset-button icon-style-mode {(Inline ? "icon-style-mode--inline" : null)} {NextIcon}");
        __builder.AddAttribute(9, "aria-label", NextLabel);
        __builder.AddAttribute(10, "title", title);
        // NextMode is read when the click happens, so the parent has to pass the new value back
        // through Mode for the cycle to advance.
        __builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChange.InvokeAsync(NextMode)));
        __builder.AddAttribute(12, "b-3w5t0sb6w3");
        __builder.CloseElement();
    };
}
