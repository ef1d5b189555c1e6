/*
 * Renders a Blazor modal dialog around caller content, with an optional header, footer, outline
 * and width, and hands dragging, resizing and the Escape key to a JavaScript module. After the
 * first render it imports the module, opens the dialog with the element references and a reference
 * to itself, and keeps the returned handle. The script calls RequestClose, which reports closing
 * through StatusModal only when ClosedInteractive is set. ChangeWidth switches between Width and
 * WidthMaximize, and DisposeAsync asks the script to dispose the dialog before releasing every
 * reference.
 */
using Pelremex.Entities.Basic.Static.Extensions;
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Modal;

public partial class BaseModal : ComponentBase, IAsyncDisposable
{
    [Inject] private NavigationManager navigationManager { get; set; }
    [Inject] private PelremexJSInterop jsI { get; set; }
    [Inject] private IJSRuntime js { get; set; }

    [Parameter] public bool ShowButtonClose { get; set; } = true;
    [Parameter] public PelremexWidth Width { get; set; } = PelremexWidth.Medium;
    [Parameter] public bool Draggable { get; set; } = true;
    [Parameter] public bool ClosedInteractive { get; set; } = true;
    [Parameter] public bool ShowOptions { get; set; } = true;
    [Parameter] public bool ShowHead { get; set; } = true;
    [Parameter] public bool BodyPadding { get; set; } = true;
    [Parameter] public string Title { get; set; }
    [Parameter] public PelremexWidth? WidthMaximize { get; set; }
    [Parameter] public bool Outline { get; set; }
    [Parameter] public bool OutlineButton { get; set; }
    [Parameter] public bool Resizable { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public RenderFragment ButtonOption { get; set; }
    [Parameter] public string Class { get; set; }
    [Parameter] public string TextClose { get; set; }
    [Parameter] public string TextMaximize { get; set; }
    [Parameter] public string TextRestore { get; set; }
    [Parameter] public EventCallback<bool> StatusModal { get; set; }
    [Parameter] public EventCallback<PelremexWidth> OnChangeWidth { get; set; }

    /// <summary>
    /// The N format gives 32 hex digits with no hyphens, so each modal instance gets its own title
    /// id.
    /// </summary>
    private readonly string titleId = $"aui-modal-title-{Guid.NewGuid():N}";
    private string classOutline = string.Empty;
    private string BorderBottom = string.Empty;
    private string BorderTop = string.Empty;
    private PelremexWidth currentWidth = PelremexWidth.Medium;

    protected override void OnParametersSet()
    {
        // currentWidth is reset only when the Width parameter really changes, so a maximized width
        // survives re-renders that pass the same Width.
        if (lastWidth is null || lastWidth.Value != Width)
        {
            currentWidth = Width;
            lastWidth = Width;
        }

        BorderTop = ShowHead ? string.Empty : "top-br-modal";
        BorderBottom = ShowOptions ? string.Empty : "botton-br-modal";
        classOutline = Outline ? "outline-modal" : string.Empty;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The module is imported and the dialog opened only once; later renders reuse
        // dialogHandle.
        if (!firstRender)
        {
            return;
        }

        try
        {
            module = await js.InvokeAsync<IJSObjectReference>("import",
                ModulePath);
            dotNetRef = DotNetObjectReference.Create(this);
            // The esc option is true only when both header and footer are hidden.
            dialogHandle = await module.InvokeAsync<IJSObjectReference>("open",
                dialogRef, contentRef, dotNetRef, new
                {
                    draggable = Draggable,
                    esc = !ShowHead && !ShowOptions,
                    resize = Resizable
                });
        }
        catch (JSDisconnectedException)
        {
        }
    }

    [JSInvokable]
    public async Task RequestClose()
    {
        if (ClosedInteractive)
        {
            await Close();
        }
    }

    private async Task Close() => await StatusModal.InvokeAsync(false);

    private async Task ChangeWidth()
    {
        // Nothing happens when WidthMaximize is unset or equals Width.
        if (WidthMaximize.HasValue && WidthMaximize != Width)
        {
            // With Width Medium and WidthMaximize Large, the first call gives Large and the next
            // gives Medium again.
            currentWidth = currentWidth == Width ? WidthMaximize.Value : Width;

            if (dialogHandle is not null)
            {
                await dialogHandle.InvokeVoidAsync("resetPosition");
            }

            await OnChangeWidth.InvokeAsync(currentWidth);
        }
    }

    public async ValueTask DisposeAsync()
    {
        try
        {
            if (dialogHandle is not null)
            {
                await dialogHandle.InvokeVoidAsync("dispose");
                await dialogHandle.DisposeAsync();
            }

            if (module is not null)
            {
                await module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
        }

        // This runs outside the try, so the .NET reference is released even when the JS calls fail
        // on disconnect.
        dotNetRef?.Dispose();
    }
}
