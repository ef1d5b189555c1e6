/*
 * Renders a button and wraps it in a tooltip when Title is not blank. OnParametersSet turns Type,
 * Style, Outline, Status and AnimateIcon into class and type strings kept in private fields, and
 * the ButtonMarkup fragment reads those fields on each render. Clicks pass through ClickEvent,
 * which forwards to OnClick only while Status is true. After the first render, the button captured
 * in itemFocus receives focus when both Autofocus and Status are true.
 */
using System.Threading.Tasks;
using Pelremex.Component.Basic.Tooltip;
using Pelremex.Entities.Basic.Static.Extensions;
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Button;

public class PelremexButton : ComponentBase
{
    /// <summary>
    /// Set by the element reference capture in ButtonMarkup, so it is only usable after a render,
    /// which is why focusing waits for OnAfterRenderAsync.
    /// </summary>
    private ElementReference itemFocus;

    [Inject] private NavigationManager navigationManager { get; set; }

    [Inject] private PelremexJSInterop jsI { get; set; }

    [Inject] private IJSRuntime js { get; set; }

    [Parameter] public string Form { get; set; }

    [Parameter] public string Text { get; set; }

    [Parameter] public string? Title { get; set; }

    [Parameter] public PelremexTooltipPlacement TitlePlacement { get; set; }

    [Parameter] public string Icon { get; set; }

    [Parameter] public bool AnimateIcon { get; set; }

    [Parameter] public string Class { get; set; }

    [Parameter] public string BorderRadius { get; set; }

    /// <summary>
    /// Setting Status to false disables the element, adds the inactive class, and blocks both click
    /// forwarding and autofocus.
    /// </summary>
    [Parameter] public bool Status { get; set; } = true;

    [Parameter] public bool Outline { get; set; }

    [Parameter] public bool Autofocus { get; set; }

    [Parameter] public ButtonType Type { get; set; }

    [Parameter] public PelremexStyle Style { get; set; }

    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    
    public async Task ClickEvent(MouseEventArgs e)
    {
        // Forwarding is blocked here as well as through the disabled attribute, which also covers
        // callers that invoke ClickEvent directly.
        if (!Status)
            return;
        
        await OnClick.InvokeAsync(e);
    }
    
    private string btnStyle = string.Empty;
    private string status = string.Empty;
    private string btnType = string.Empty;
    private string animation = string.Empty;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focusing only when firstRender is true keeps later re-renders from pulling focus back to
        // the button.
        if (Autofocus && firstRender && Status)
            await itemFocus.FocusAsync();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // The spin class needs an Icon to attach to, so AnimateIcon without an Icon gives an empty
        // string.
        animation = !string.IsNullOrEmpty(Icon) && AnimateIcon ? "animate-spin" : string.Empty;
        status = Status ? string.Empty : "pelremex-inactive-btn";

        btnType = Type.GetButtonType();
        btnStyle = Style.GetButtonStyle(Outline);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Without a title, the bare button is rendered and no tooltip component is created.
        if (string.IsNullOrWhiteSpace(Title))
        {
            __builder.AddContent(0, ButtonMarkup);
            return;
        }

        __builder.OpenComponent<PelremexTooltip>(1);
        __builder.AddComponentParameter(2, "Text", Title);
        __builder.AddComponentParameter(3, "Placement", TitlePlacement);
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(5, ButtonMarkup);
        }));
        __builder.CloseComponent();
    }

    private RenderFragment ButtonMarkup => __builder =>
    {
        __builder.OpenElement(6, "button");
        __builder.AddAttribute(7, "form", Form);
        // Null parts interpolate as empty text, so an active, non-outline button with Class "wide"
        // gets "wide " plus btnStyle followed by two spaces.
        __builder.AddAttribute(8, "class", $"{Class} {btnStyle} {(Outline ? "pelremex-button-outline" : null)} {status}");
        __builder.AddAttribute(9, "type", btnType);
        __builder.AddAttribute(10, "style", string.IsNullOrWhiteSpace(BorderRadius) ? null : $"border-radius:{BorderRadius}");
        // An icon-only button uses Title as its accessible name, while a button with Text is named
        // by its text span.
        __builder.AddAttribute(11, "aria-label", string.IsNullOrEmpty(Text) ? Title : null);
        // Blazor renders a boolean attribute only when its value is true, so autofocus and
        // disabled are left out when false.
        __builder.AddAttribute(12, "autofocus", Autofocus);
        __builder.AddAttribute(13, "disabled", !Status);
        __builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickEvent));
        __builder.AddAttribute(15, "b-k9hfxl014a");
        __builder.AddElementReferenceCapture(16, __value => itemFocus = __value);

        if (!string.IsNullOrEmpty(Icon))
        {
            __builder.OpenElement(17, "i");
            __builder.AddAttribute(18, "class", $"{animation} {Icon}");
            __builder.AddAttribute(19, "b-k9hfxl014a");
            __builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(Text))
        {
            __builder.OpenElement(20, "span");
            __builder.AddAttribute(21, "class", "text");
            __builder.AddAttribute(22, "b-k9hfxl014a");
            __builder.AddContent(23, Text);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    };
}
