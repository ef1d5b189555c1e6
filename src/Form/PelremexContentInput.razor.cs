/*
 * Renders a wrapper div around caller-supplied content, optionally preceded by an icon button that
 * forwards clicks to the parent's OnClickIcon callback. BuildRenderTree derives icon presence from
 * Icon, and ContainerClass builds the wrapper's class list from Class and the flags. Each element
 * it emits carries the CssScope attribute so scoped styles match it.
 */
using Pelremex.Component.Basic.Constants;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Form;

public class PelremexContentInput : ComponentBase
{
    private const string CssScope = "b-0wspf8lud0";

    [Parameter]
    public string Class { get; set; }
    [Parameter]
    public string? Icon { get; set; }
    [Parameter]
    public string? IconAriaLabel { get; set; }
    [Parameter]
    public bool HasShadow { get; set; } = true;

    [Parameter]
    public bool FocusRing { get; set; } = true;
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    [Parameter]
    public EventCallback OnClickIcon { get; set; }
    /// <summary>
    /// If the parent set no OnClickIcon, invoking the default callback does nothing.
    /// </summary>
    private async Task ClickIcon()
    {
        await OnClickIcon.InvokeAsync();
    }
    [Inject]
    private NavigationManager navigationManager { get; set; }

    [Inject]
    private PelremexJSInterop jsI { get; set; }

    [Inject]
    private IJSRuntime js { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null or empty Icon drops both the button and the input-space class.
        var hasIcon = !string.IsNullOrEmpty(Icon);

        // Sequence numbers are fixed per source position so the renderer can match elements across
        // renders; keep them constant when editing.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ContainerClass(hasIcon));
        builder.AddAttribute(2, CssScope);

        if (hasIcon)
        {
            builder.OpenElement(3, "button");
            // type="button" stops a click from submitting an enclosing form.
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "show-icon");
            // Only a null label falls back; an empty string is rendered as given.
            builder.AddAttribute(6, "aria-label", IconAriaLabel ?? PelremexText.IconAction);
            // Passing this as receiver re-renders this component after the click is handled.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickIcon));
            builder.AddAttribute(8, CssScope);

            builder.OpenElement(9, "i");
            builder.AddAttribute(10, "class", Icon);
            // The icon is hidden from assistive technology because the button's aria-label already
            // names the action.
            builder.AddAttribute(11, "aria-hidden", "true");
            builder.AddAttribute(12, CssScope);
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.AddContent(13, ChildContent);
        builder.CloseElement();
    }

    private string ContainerClass(bool hasIcon)
    {
        // Null parts concatenate as empty strings, so switched-off classes leave only whitespace,
        // which the class attribute ignores. With Class null, no icon and both flags on, the
        // result is "pelremex-cont-input" and "pelremex-shadow-class" with whitespace between.
        const string separator = "\n            ";
        return "pelremex-cont-input" + separator + Class
            + separator + (hasIcon ? "input-space" : null)
            + separator + (!FocusRing ? "without-focus-ring" : null)
            + separator + (HasShadow ? "pelremex-shadow-class" : null);
    }
}
