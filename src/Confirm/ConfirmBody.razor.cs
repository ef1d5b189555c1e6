/*
 * Renders a confirmation panel with an icon, a bold title, a message and two PelremexButton
 * components that pass their clicks on to the caller's OnAccept and OnCancel callbacks.
 * BuildRenderTree builds all of the markup by hand. Every element gets the CssScope attribute so
 * the component's scoped styles reach it.
 */
using Pelremex.Component.Basic.Button;
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Confirm;

public class ConfirmBody : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to each element so the scoped CSS selectors match; renaming
    /// it here without renaming it in the stylesheet would leave the markup unstyled.
    /// </summary>
    private const string CssScope = "b-b962b16z8z";

    [Inject]
    private NavigationManager navigationManager { get; set; }
    [Inject]
    private PelremexJSInterop jsI { get; set; }
    [Inject]
    private IJSRuntime js { get; set; }

    /// <summary>
    /// Written verbatim into the class attribute of the i element, so it may hold several
    /// space-separated classes.
    /// </summary>
    [Parameter]
    public string Icon { get; set; } = "pelremex-question-circle-o";
    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public string Message { get; set; }
    /// <summary>
    /// When null, the accept button shows PelremexText.Accept instead; an empty string is not null
    /// and gives an empty label.
    /// </summary>
    [Parameter]
    public string TextAccept { get; set; }
    [Parameter]
    public string TextCancel { get; set; }
    /// <summary>
    /// Applies to both buttons at once.
    /// </summary>
    [Parameter]
    public bool ButtonOutline { get; set; }
    [Parameter]
    public EventCallback OnAccept { get; set; }
    [Parameter]
    public EventCallback OnCancel { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that the renderer uses to match elements between
        // renders, so new content needs new numbers rather than reused or shifted ones.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pelremex-con-confirmation");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "i");
        builder.AddAttribute(4, "class", Icon);
        builder.AddAttribute(5, "aria-hidden", "true");
        builder.AddAttribute(6, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n    ");

        builder.OpenElement(8, "h1");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "b");
        builder.AddAttribute(11, CssScope);
        builder.AddContent(12, Title);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n    ");

        builder.OpenElement(14, "h3");
        builder.AddAttribute(15, CssScope);
        builder.AddContent(16, Message);
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n    ");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "buttons-confirmation");
        builder.AddAttribute(20, CssScope);

        builder.OpenComponent<PelremexButton>(21);
        builder.AddComponentParameter(22, "Text", TextAccept ?? PelremexText.Accept);
        builder.AddComponentParameter(23, "Style", PelremexStyle.Success);
        // Wraps the parameterless OnAccept as a MouseEventArgs callback, so the click arguments
        // are dropped before the caller's handler runs.
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAccept));
        builder.AddComponentParameter(25, "Outline", ButtonOutline);
        // Only the accept button receives Autofocus; the cancel button gets none.
        builder.AddComponentParameter(26, "Autofocus", true);
        builder.CloseComponent();
        builder.AddMarkupContent(27, "\n        ");

        builder.OpenComponent<PelremexButton>(28);
        builder.AddComponentParameter(29, "Text", TextCancel ?? PelremexText.Cancel);
        builder.AddComponentParameter(30, "Style", PelremexStyle.Danger);
        builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddComponentParameter(32, "Outline", ButtonOutline);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
}
