/*
 * Renders the modals held by a shared modal service, but only from one host instance. The first
 * host to initialize finds a PelremexModalService with no active host, claims that slot,
 * subscribes to its Changed event and re-renders on each change. Each modal becomes a BaseModal
 * keyed by its reference Id. Confirm modals get fixed settings and a ConfirmBody, where accept
 * closes with true and cancel cancels; other modals take their settings from their options and
 * show their content under a cascaded reference. Disposing the active host unsubscribes, frees the
 * slot and cancels all modals still open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Pelremex.Component.Basic.Confirm;
using Pelremex.JSInterop.Base;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Modal;

public class PelremexModalHost : ComponentBase, IDisposable
{
    private PelremexModalService? _service;
    /// <summary>
    /// Set only when this instance claimed the service's ActiveHost slot; any later host stays
    /// inactive.
    /// </summary>
    private bool _isActiveHost;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Inactive hosts render nothing, so extra hosts never show the same modal twice.
        if (_service is null || !_isActiveHost)
            return;

        foreach (var modal in _service.Modals)
        {
            // Only the non-confirm branch uses this. IsFixed marks the cascaded reference as never
            // changing, so consumers receive it once and are not notified of updates.
            RenderFragment childContent = __builder2 =>
            {
                __builder2.OpenComponent<CascadingValue<PelremexModalReference>>(36);
                __builder2.AddComponentParameter(37, "Value", modal.Reference);
                __builder2.AddComponentParameter(38, "IsFixed", true);
                __builder2.AddComponentParameter(39, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(40, modal.Content)));
                __builder2.CloseComponent();
            };

            // Held in a local so the callbacks below capture this modal's reference.
            var reference = modal.Reference;

            if (modal.IsConfirm)
            {
                // A confirm modal needs ConfirmOptions; if it is null, reading its members below
                // throws.
                var options = modal.ConfirmOptions!;

                __builder.OpenComponent<BaseModal>(0);
                __builder.AddComponentParameter(1, "Class", options.Class);
                __builder.AddComponentParameter(2, "Width", options.Width);
                __builder.AddComponentParameter(3, "Draggable", options.Draggable);
                __builder.AddComponentParameter(4, "ClosedInteractive", options.ClosedInteractive);
                __builder.AddComponentParameter(5, "ShowHead", false);
                __builder.AddComponentParameter(6, "BodyPadding", false);
                __builder.AddComponentParameter(7, "ShowOptions", false);
                __builder.AddComponentParameter(8, "Resizable", false);
                // BaseModal reports its open state here; false, for example when the dialog is
                // closed from its own controls, cancels the reference.
                __builder.AddComponentParameter(9, "StatusModal", EventCallback.Factory.Create<bool>(this, open =>
                {
                    if (!open) reference.Cancel();
                }));
                __builder.AddAttribute(10, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.OpenComponent<ConfirmBody>(11);
                    __builder2.AddComponentParameter(12, "Icon", options.Icon);
                    __builder2.AddComponentParameter(13, "Title", modal.Title);
                    __builder2.AddComponentParameter(14, "Message", modal.Message);
                    __builder2.AddComponentParameter(15, "TextAccept", options.TextAccept);
                    __builder2.AddComponentParameter(16, "TextCancel", options.TextCancel);
                    __builder2.AddComponentParameter(17, "ButtonOutline", options.ButtonOutline);
                    __builder2.AddComponentParameter(18, "OnAccept", EventCallback.Factory.Create(this, () => reference.Close(true)));
                    __builder2.AddComponentParameter(19, "OnCancel", EventCallback.Factory.Create(this, () => reference.Cancel()));
                    __builder2.CloseComponent();
                }));
                // Keying by Id lets the renderer keep each modal's component instance when modals
                // before it are added or removed.
                __builder.SetKey(reference.Id);
                __builder.CloseComponent();
            }
            else
            {
                var o = modal.Options;

                __builder.OpenComponent<BaseModal>(20);
                __builder.AddComponentParameter(21, "Title", modal.Title);
                __builder.AddComponentParameter(22, "Class", o.Class);
                __builder.AddComponentParameter(23, "Width", o.Width);
                __builder.AddComponentParameter(24, "WidthMaximize", o.WidthMaximize);
                __builder.AddComponentParameter(25, "Draggable", o.Draggable);
                __builder.AddComponentParameter(26, "Resizable", o.Resizable);
                __builder.AddComponentParameter(27, "ClosedInteractive", o.ClosedInteractive);
                __builder.AddComponentParameter(28, "ShowHead", o.ShowHead);
                __builder.AddComponentParameter(29, "BodyPadding", o.BodyPadding);
                __builder.AddComponentParameter(30, "ShowOptions", o.ShowOptions);
                __builder.AddComponentParameter(31, "Outline", o.Outline);
                __builder.AddComponentParameter(32, "OutlineButton", o.Outline);
                __builder.AddComponentParameter(33, "TextClose", o.TextClose);
                // Same close handling as the confirm branch: reporting closed cancels the
                // reference.
                __builder.AddComponentParameter(34, "StatusModal", EventCallback.Factory.Create<bool>(this, open =>
                {
                    if (!open) reference.Cancel();
                }));
                __builder.AddAttribute(35, "ChildContent", childContent);
                __builder.SetKey(reference.Id);
                __builder.CloseComponent();
            }
        }
    }

    [Inject] IServiceProvider Services { get; set; } = null!;

    protected override void OnInitialized()
    {
        // If IPelremexModal is not registered, or the registered service is not a
        // PelremexModalService, the host stays inactive.
        _service = Services.GetService<IPelremexModal>() as PelremexModalService;
        // The first host wins; a later host sees ActiveHost already set and never subscribes.
        if (_service is null || _service.ActiveHost is not null)
            return;

        _service.ActiveHost = this;
        _isActiveHost = true;
        _service.Changed += OnChanged;
    }

    /// <summary>
    /// Changed may be raised outside the renderer's context, so StateHasChanged is dispatched
    /// through InvokeAsync.
    /// </summary>
    private void OnChanged() => InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        // Only the host that claimed the slot releases it, so disposing an inactive host leaves
        // the active one untouched.
        if (_service is not null && _isActiveHost)
        {
            _service.Changed -= OnChanged;
            _service.ActiveHost = null;

            // Loops over a copy so the loop still works if Cancel changes Modals.
            foreach (var m in _service.Modals.ToList())
                m.Reference.Cancel();
        }
    }

    [Inject] NavigationManager navigationManager { get; set; } = null!;
    [Inject] PelremexJSInterop jsI { get; set; } = null!;
    [Inject] IJSRuntime js { get; set; } = null!;
}
