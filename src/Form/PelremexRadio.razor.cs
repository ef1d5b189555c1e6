/*
 * Renders one radio input inside a label and leaves all selection state to the cascaded
 * PelremexRadioGroup. The radio registers with the group on initialization and unregisters on
 * disposal, which lets the group re-render it when the selected value changes. A change event
 * forwards this radio's Value to the group's SelectAsync.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Form;

/// <summary>
/// Radio individual del sistema PelremexUI.
/// Debe componerse dentro de PelremexRadioGroup.
/// </summary>
public class PelremexRadio<TValue> : ComponentBase, IDisposable
{
    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private PelremexJSInterop jsI { get; set; } = default!;

    [Inject]
    private IJSRuntime js { get; set; } = default!;

    [CascadingParameter]
    public PelremexRadioGroup<TValue>? Group { get; set; }

    [Parameter]
    public TValue Value { get; set; } = default!;

    [Parameter]
    public string? Text { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// A radio counts as disabled when its own flag or the group's flag is set.
    /// </summary>
    private bool IsDisabled =>
        Disabled || Group?.Disabled == true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", $"aui-radio {(IsDisabled ? "is-disabled" : null)} {Class}");

        builder.OpenElement(2, "input");
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "type", "radio");
        builder.AddAttribute(5, "id", Id);
        // The shared group name makes the browser treat the inputs as one mutually exclusive set.
        builder.AddAttribute(6, "name", Group?.GroupName);
        // The checked state is computed from the group's current Value on each render, which is
        // why the group has to call Refresh when its value changes.
        builder.AddAttribute(7, "checked", Group?.IsSelected(Value) ?? false);
        builder.AddAttribute(8, "disabled", IsDisabled);
        builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.CloseElement();

        if (ChildContent is not null)
        {
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "aui-radio__text");
            builder.AddContent(12, ChildContent);
            builder.CloseElement();
        }
        else if (!string.IsNullOrEmpty(Text))
        {
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "aui-radio__text");
            builder.AddContent(15, Text);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // A missing group throws here, before the first render, because OnChangeAsync dereferences
        // Group without a check.
        if (Group is null)
        {
            throw new InvalidOperationException("PelremexRadio debe ir dentro de PelremexRadioGroup.");
        }

        Group.Register(this);
    }

    /// <summary>
    /// Lets the group trigger a re-render of this radio from outside.
    /// </summary>
    internal void Refresh() => StateHasChanged();

    public void Dispose()
    {
        Group?.Unregister(this);
    }

    /// <summary>
    /// The event payload is ignored; the selection is identified by this radio's Value.
    /// </summary>
    private Task OnChangeAsync(ChangeEventArgs e) => Group!.SelectAsync(Value);
}
