/*
 * Renders a checkbox inside a label and ties it to an optional cascaded EditContext. When a form
 * context and a ValueExpression are both present, the field's validation CSS class goes on the
 * label, and each user change notifies the context after ValueChanged has run. OnParametersSet
 * subscribes to the context's validation-state event and moves the subscription if the cascaded
 * context changes. The component re-renders on validation changes and drops the subscription in
 * Dispose.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Linq.Expressions;

namespace Pelremex.Component.Basic.Form;

/// <summary>
/// Checkbox administrativo del sistema PelremexUI.
/// Respeta EditContext, validación, ValueChanged y eventos del formulario padre.
/// </summary>
public class PelremexCheckbox : ComponentBase, IDisposable
{
    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private PelremexJSInterop jsI { get; set; } = default!;

    [Inject]
    private IJSRuntime js { get; set; } = default!;

    private EditContext? _subscribedContext;

    [CascadingParameter]
    private EditContext? EditContext { get; set; }

    [Parameter]
    public bool Value { get; set; }

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<bool>>? ValueExpression { get; set; }

    [Parameter]
    public string? Text { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool Indeterminate { get; set; }

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? AriaLabel { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// Null unless both a cascaded EditContext and a ValueExpression exist, so unbound use skips
    /// validation styling and field notifications.
    /// </summary>
    private FieldIdentifier? Field =>
        EditContext is not null && ValueExpression is not null
            ? FieldIdentifier.Create(ValueExpression)
            : null;

    private string? FieldCss =>
        Field is { } f ? EditContext!.FieldCssClass(f) : null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", $"aui-checkbox {(Disabled ? "is-disabled" : null)} {FieldCss} {Class}");

        builder.OpenElement(2, "input");
        // Splatted attributes come before the explicit ones, so an explicit attribute such as type
        // or id overrides an unmatched attribute with the same name.
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "type", "checkbox");
        builder.AddAttribute(5, "id", Id);
        builder.AddAttribute(6, "checked", Value);
        builder.AddAttribute(7, "disabled", Disabled);
        // Indeterminate only adds a class and aria-checked "mixed"; the checked state still
        // follows Value.
        builder.AddAttribute(8, "class", Indeterminate ? "is-indeterminate" : null);
        builder.AddAttribute(9, "aria-checked", Indeterminate ? "mixed" : null);
        builder.AddAttribute(10, "aria-label", AriaLabel);
        builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.CloseElement();

        // ChildContent takes precedence over Text; with neither, the label holds only the input.
        if (ChildContent is not null)
        {
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "aui-checkbox__text");
            builder.AddContent(14, ChildContent);
            builder.CloseElement();
        }
        else if (!string.IsNullOrEmpty(Text))
        {
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "aui-checkbox__text");
            builder.AddContent(17, Text);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // The reference comparison catches the first cascaded context, a switch to a different
        // form and removal of the context. The old handler is detached first so a replaced context
        // no longer holds a reference to this component or calls into it.
        if (_subscribedContext != EditContext)
        {
            if (_subscribedContext is not null)
            {
                _subscribedContext.OnValidationStateChanged -= OnValidationStateChanged;
            }

            _subscribedContext = EditContext;

            if (_subscribedContext is not null)
            {
                _subscribedContext.OnValidationStateChanged += OnValidationStateChanged;
            }
        }
    }

    private void OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e)
    {
        // The validation event may be raised outside the renderer's synchronization context, so
        // the re-render goes through InvokeAsync; it picks up the new FieldCss.
        _ = InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        if (_subscribedContext is not null)
        {
            _subscribedContext.OnValidationStateChanged -= OnValidationStateChanged;
        }
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        if (Disabled)
        {
            return;
        }

        // A bool payload is used directly and a string is parsed, so "true" or "True" gives true,
        // while "false", unparseable text or null give false.
        Value = e.Value is bool boolValue
            ? boolValue
            : e.Value is string stringValue && bool.TryParse(stringValue, out var parsed) && parsed;

        await ValueChanged.InvokeAsync(Value);

        // The field is notified after ValueChanged, so the parent's binding already holds the new
        // value when field-changed listeners react.
        if (Field is { } field)
        {
            EditContext!.NotifyFieldChanged(field);
        }
    }
}
