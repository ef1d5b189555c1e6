// Page interop service of Pelremex.JSInterop.Base, the maker's interop package that this library
// uses and that is not published with it. Its script is wwwroot/pelremex-interop.js.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Pelremex.Entities.Basic.UI;

namespace Pelremex.JSInterop.Base;

/// <summary>
/// Scoped service over <see cref="IJSRuntime"/> for the page-wide helpers of the components. The
/// script module is imported once, on the first call, and lives as long as the circuit.
/// </summary>
public class PelremexJSInterop
{
    private static readonly string ModulePath = PelremexModule.Path("./_content/Pelremex.Component.Basic/pelremex-interop.js");
    private readonly IJSRuntime _js;
    private Task<IJSObjectReference>? _module;

    public PelremexJSInterop(IJSRuntime js) => _js = js;

    private Task<IJSObjectReference> Module => _module ??= _js.InvokeAsync<IJSObjectReference>("import", ModulePath).AsTask();

    /// <summary>Gives the column header that matches the selector a drag grip to resize it.</summary>
    public async Task ResizableColumn(string selector)
        => await (await Module).InvokeVoidAsync("ResizableColumn", selector);

    /// <summary>Writes a value into an input without a render, e.g. to undo an invalid entry.</summary>
    public async Task SetInputValue(ElementReference element, object value)
        => await (await Module).InvokeVoidAsync("SetInputValue", element, value);

    /// <summary>Shows a notification in the page, for its Time in seconds.</summary>
    public async Task Notification(Notification notification)
        => await (await Module).InvokeVoidAsync("Notification", notification);

    /// <summary>
    /// Hands files pasted into the target to the file input as if they had been picked; the
    /// returned handle's dispose() stops listening.
    /// </summary>
    public async Task<IJSObjectReference> GetPasteFunctionReference(InputFile? inputFile, ElementReference target)
        => await (await Module).InvokeAsync<IJSObjectReference>("GetPasteFunctionReference", inputFile?.Element, target);
}
