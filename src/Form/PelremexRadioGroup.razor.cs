/*
 * Holds the selected value for a set of child radios and cascades itself to them as a fixed value.
 * Fixed cascades don't re-render their consumers, so the group keeps a list of registered radios
 * and calls Refresh on each one when its value changes, through new parameters or through a user
 * selection in SelectAsync. EditContext handling matches the checkbox: validation CSS on the
 * wrapper div, NotifyFieldChanged after ValueChanged, and a validation-state subscription that
 * moves when the context is swapped and is removed on dispose.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Linq.Expressions;

namespace Pelremex.Component.Basic.Form;

/// <summary>
/// Grupo de radios del sistema PelremexUI.
/// Respeta EditContext, validación, ValueChanged y eventos del formulario padre.
/// </summary>
[CascadingTypeParameter(nameof(TValue))]
public class PelremexRadioGroup<TValue> : ComponentBase, IDisposable
{
    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private PelremexJSInterop jsI { get; set; } = default!;

    [Inject]
    private IJSRuntime js { get; set; } = default!;

    /// <summary>
    /// The last value pushed to the radios; comparing against it decides whether a refresh is
    /// needed.
    /// </summary>
    private TValue? _renderedValue;
    /// <summary>
    /// "aui-radio-" is 10 characters and the N-format GUID adds 32 hex digits, so slicing to 20
    /// keeps the prefix plus the first 10 hex digits, generated once per instance.
    /// </summary>
    private readonly string _autoName = $"aui-radio-{Guid.NewGuid():N}"[..20];
    private EditContext? _subscribedContext;
    private readonly List<PelremexRadio<TValue>> _radios = new();

    [CascadingParameter]
    private EditContext? EditContext { get; set; }

    [Parameter]
    public TValue? Value { get; set; } = default!;

    [Parameter]
    public EventCallback<TValue?> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<TValue?>>? ValueExpression { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public bool Horizontal { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public string? Name { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? AriaLabel { get; set; }

    internal string GroupName => Name ?? _autoName;

    /// <summary>
    /// Uses the default equality comparer, so two nulls match: a radio whose Value is null shows as
    /// checked while the group's Value is null.
    /// </summary>
    internal bool IsSelected(TValue? value) =>
        EqualityComparer<TValue?>.Default.Equals(Value, value);

    internal void Register(PelremexRadio<TValue> radio) => _radios.Add(radio);

    internal void Unregister(PelremexRadio<TValue> radio) => _radios.Remove(radio);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<PelremexRadioGroup<TValue>>>(0);
        builder.AddComponentParameter(1, "Value", this);
        // IsFixed means children are not re-notified when this group re-renders, which is why
        // selection changes go through RefreshRadios.
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(groupBuilder =>
        {
            groupBuilder.OpenElement(4, "div");
            groupBuilder.AddAttribute(5, "class", $"aui-radio-group {(Horizontal ? "aui-radio-group--horizontal" : null)} {FieldCss} {Class}");
            groupBuilder.AddAttribute(6, "role", "radiogroup");
            groupBuilder.AddAttribute(7, "aria-label", AriaLabel);
            groupBuilder.AddAttribute(8, "aria-disabled", Disabled ? "true" : null);
            groupBuilder.AddContent(9, ChildContent);
            groupBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        SubscribeToEditContext();

        // PelremexRadio usa `checked` plano. Cuando cambia el valor por fuera de sus handlers,
        // este `if` lo mantiene sincronizado con el DOM sin forzar re-renders idle.
        if (!EqualityComparer<TValue?>.Default.Equals(_renderedValue, Value))
        {
            _renderedValue = Value;
            RefreshRadios();
        }
    }

    private void RefreshRadios()
    {
        foreach (var radio in _radios)
        {
            radio.Refresh();
        }
    }

    private FieldIdentifier? Field =>
        EditContext is not null && ValueExpression is not null
            ? FieldIdentifier.Create(ValueExpression)
            : null;

    private string? FieldCss =>
        Field is { } f ? EditContext!.FieldCssClass(f) : null;

    private void SubscribeToEditContext()
    {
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

    private void OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e) =>
        _ = InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        if (_subscribedContext is not null)
        {
            _subscribedContext.OnValidationStateChanged -= OnValidationStateChanged;
        }
    }

    internal async Task SelectAsync(TValue? value)
    {
        // Reselecting the current value does nothing, so ValueChanged and field notifications fire
        // only on real changes.
        if (Disabled || IsSelected(value))
        {
            return;
        }

        Value = value;
        // _renderedValue is updated before ValueChanged, so when the parent passes the same value
        // back, OnParametersSet finds no difference and skips a second refresh.
        _renderedValue = value;
        await ValueChanged.InvokeAsync(value);

        if (Field is { } field)
        {
            EditContext!.NotifyFieldChanged(field);
        }

        RefreshRadios();
    }
}
