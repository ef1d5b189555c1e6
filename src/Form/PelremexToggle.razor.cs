/*
 * Renders an on/off switch as a button with role switch. A click, unless Disable is set, flips
 * Value locally and then raises ValueChanged, OnChange and OnChangeObject in that order, each one
 * only when it has a handler. OnChangeObject receives the Object parameter paired with the new
 * value.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Form;

public class PelremexToggle : ComponentBase
{
    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private PelremexJSInterop jsI { get; set; } = default!;

    [Inject]
    private IJSRuntime js { get; set; } = default!;

    [Parameter]
    public bool Value { get; set; } = false;

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    [Parameter]
    public bool Disable { get; set; }
    
    [Parameter]
    public object? Object { get; set; }
    
    [Parameter]
    public EventCallback<bool> OnChange { get; set; }
    
    [Parameter]
    public EventCallback<(object?, bool)> OnChangeObject { get; set; }
    
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? LabelledBy { get; set; }

    /// <summary>
    /// Example: Value true with Disable false gives "pelremex-ui-toggle pelremex-ui-toggle--on".
    /// </summary>
    private string ToggleClass =>
        "pelremex-ui-toggle " +
        (Value ? "pelremex-ui-toggle--on" : "pelremex-ui-toggle--off") +
        (Disable ? " pelremex-ui-toggle--disabled" : string.Empty);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "id", Id);
        builder.AddAttribute(3, "class", ToggleClass);
        // The disabled attribute stops browser clicks, and ChangeValue repeats the check for any
        // click event that still arrives.
        builder.AddAttribute(4, "disabled", Disable);
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeValue));
        builder.AddAttribute(6, "role", "switch");
        // aria-checked is written as the string "true" or "false" rather than omitted, so the
        // switch always exposes an explicit state.
        builder.AddAttribute(7, "aria-checked", Value ? "true" : "false");
        builder.AddAttribute(8, "aria-labelledby", LabelledBy);
        builder.AddMarkupContent(9, "<span class=\"pelremex-ui-toggle__thumb\"></span>");
        builder.CloseElement();
    }

    private async Task ChangeValue()
    {
        if (Disable)
        {
            return;
        }

        // Value is flipped locally before the callbacks run, so the toggle shows the new state
        // even with no parent binding attached; a parent can overwrite it on its next render.
        Value = !Value;

        if (ValueChanged.HasDelegate)
        {
            await ValueChanged.InvokeAsync(Value);
        }

        if (OnChange.HasDelegate)
        {
            await OnChange.InvokeAsync(Value);
        }

        if (OnChangeObject.HasDelegate)
        {
            await OnChangeObject.InvokeAsync((Object, Value));
        }
    }
    
}
