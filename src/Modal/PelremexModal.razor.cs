/*
 * Shows a BaseModal only while Status is true, passing its own parameters through to it one by
 * one. BaseModal reports status changes through the StatusModal callback. The wrapper stores the
 * new value and then relays it to OnChangeStatus, so a parent can bind Status two-way. Width
 * changes go straight to the parent's OnChangeWidth. When Status is false, nothing is rendered, so
 * BaseModal and its content leave the render tree.
 */
namespace Pelremex.Component.Basic.Modal;

using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

public class PelremexModal : ComponentBase
{
    [Parameter]
    public bool Status { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public bool ShowButtonClose { get; set; } = true;

    [Parameter]
    public PelremexWidth Width { get; set; } = PelremexWidth.Medium;

    [Parameter]
    public bool Draggable { get; set; } = true;

    [Parameter]
    public bool Resizable { get; set; } = true;

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment ButtonOption { get; set; }

    [Parameter]
    public bool ClosedInteractive { get; set; } = true;

    [Parameter]
    public PelremexWidth? WidthMaximize { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? TextClose { get; set; }

    [Parameter]
    public string? TextMaximize { get; set; }

    [Parameter]
    public string? TextRestore { get; set; }

    [Parameter]
    public bool Outline { get; set; }

    [Parameter]
    public bool ShowOptions { get; set; } = true;

    [Parameter]
    public bool ShowHead { get; set; } = true;

    [Parameter]
    public bool BodyPadding { get; set; } = true;

    [Parameter]
    public bool OutlineButton { get; set; } = false;

    [Parameter]
    public EventCallback<bool> OnChangeStatus { get; set; }

    [Parameter]
    public EventCallback<PelremexWidth> OnChangeWidth { get; set; }

    [Inject]
    private NavigationManager navigationManager { get; set; }

    [Inject]
    private PelremexJSInterop jsI { get; set; }

    [Inject]
    private IJSRuntime js { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer's diff can match frames between renders,
    /// and they must stay unique within this builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Status)
        {
            builder.OpenComponent<BaseModal>(0);
            builder.AddComponentParameter(1, "Title", Title);
            builder.AddComponentParameter(2, "Class", Class);
            builder.AddComponentParameter(3, "Width", Width);
            builder.AddComponentParameter(4, "ShowOptions", ShowOptions);
            builder.AddComponentParameter(5, "ShowHead", ShowHead);
            builder.AddComponentParameter(6, "BodyPadding", BodyPadding);
            builder.AddComponentParameter(7, "TextClose", TextClose);
            builder.AddComponentParameter(8, "TextMaximize", TextMaximize);
            builder.AddComponentParameter(9, "TextRestore", TextRestore);
            builder.AddComponentParameter(10, "Draggable", Draggable);
            builder.AddComponentParameter(11, "Resizable", Resizable);
            builder.AddComponentParameter(12, "ClosedInteractive", ClosedInteractive);
            builder.AddComponentParameter(13, "Outline", Outline);
            builder.AddComponentParameter(14, "ShowButtonClose", ShowButtonClose);
            builder.AddComponentParameter(15, "OutlineButton", OutlineButton);
            builder.AddComponentParameter(16, "WidthMaximize", WidthMaximize);
            // Bound to this component as receiver, so after StatusModal runs Blazor re-renders
            // this component. For example, BaseModal invoking it with false sets Status to false
            // and the next render emits nothing.
            builder.AddComponentParameter(17, "StatusModal", EventCallback.Factory.Create<bool>(this, StatusModal));
            builder.AddComponentParameter(18, "OnChangeWidth", EventCallback.Factory.Create<PelremexWidth>(this, OnChangeWidth));
            // The fragment uses its own builder, so sequence 20 only has to be unique inside that
            // nested fragment.
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(20, ChildContent)));
            builder.AddAttribute(21, "ButtonOption", (RenderFragment)(optionBuilder => optionBuilder.AddContent(22, ButtonOption)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Status is set before notifying the parent, so the modal closes even if the parent ignores
    /// the event. If the parent re-renders and passes its own Status value, that value replaces
    /// this one.
    /// </summary>
    private async Task StatusModal(bool newStatus)
    {
        Status = newStatus;
        await OnChangeStatus.InvokeAsync(newStatus);
    }
}
