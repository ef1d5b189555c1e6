/*
 * Draws a spinning icon centred over its container while Status is true, and renders nothing
 * otherwise. WidthAndHeightLoad sets the side of the square holding the icon. Half of that value
 * offsets the absolutely positioned loader from the 50% point, which puts the centre of the square
 * in the middle. IsPartial chooses the icon's font size.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Load;

public class LoadOverlay : ComponentBase
{
    [Inject]
    private NavigationManager navigationManager { get; set; }
    [Inject]
    private PelremexJSInterop jsI { get; set; }
    [Inject]
    private IJSRuntime js { get; set; }

    [Parameter]
    public int WidthAndHeightLoad { get; set; }
    [Parameter]
    public string Icon { get; set; } = "pelremex-spin5";
    [Parameter]
    public bool Status { get; set; } = false;
    [Parameter]
    public bool IsPartial { get; set; } = true;
    [Parameter]
    public string ContainerClass { get; set; } = string.Empty;
    [Parameter]
    public bool Special { get; set; }
    private string Wh => $"{WidthAndHeightLoad}px";
    /// <summary>
    /// Half the side, used as the centring offset: with 40 the style becomes top: calc(50% - 20px),
    /// and an odd 45 gives 22.5px because of the division by 2.0.
    /// </summary>
    private string WhCss => $"{WidthAndHeightLoad / 2.0}px";
    /// <summary>
    /// Partial overlays use a 2em icon and full ones a 3em icon.
    /// </summary>
    private string SizeCss => IsPartial ? "2em" : "3em";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With Status false even the container div is left out, so toggling Status adds or removes
        // the whole overlay.
        if (!Status)
            return;

        builder.OpenElement(0, "div");
        // With the default empty ContainerClass and Special set, the class becomes " special".
        builder.AddAttribute(1, "class", Special ? ContainerClass + " special" : ContainerClass);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "id", "loader");
        builder.AddAttribute(4, "style", $"position: absolute; top: calc(50% - {WhCss}); left: calc(50% - {WhCss});");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "cont-load-i");
        builder.AddAttribute(7, "style", $"width:{Wh};height:{Wh};");

        builder.OpenElement(8, "i");
        builder.AddAttribute(9, "class", $"{Icon} animate-spin icon-load");
        builder.AddAttribute(10, "style", $"font-size:{SizeCss};");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
