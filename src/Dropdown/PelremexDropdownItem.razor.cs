/*
 * Renders one dropdown menu entry as either a link or a button, sharing one inner body made of an
 * optional icon, the label and an optional shortcut hint. A click runs the consumer's OnClick and
 * then, unless KeepOpen is set, asks the cascaded PelremexDropdown parent to close. The parent is
 * optional, so an item placed outside a dropdown still renders and fires OnClick but closes
 * nothing.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Dropdown;

public class PelremexDropdownItem : ComponentBase
{
    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private PelremexJSInterop jsI { get; set; } = default!;

    [Inject]
    private IJSRuntime js { get; set; } = default!;

    [CascadingParameter]
    public PelremexDropdown? Parent { get; set; }

    [Parameter]
    public string? Text { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string? Icon { get; set; }

    [Parameter]
    public string? Shortcut { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter]
    public string? Href { get; set; }

    [Parameter]
    public string? Target { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool Danger { get; set; }

    [Parameter]
    public bool KeepOpen { get; set; }

    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Inner markup used by both the link and the button forms. ChildContent takes precedence over
    /// Text for the label, and the icon and kbd shortcut are emitted only for non-empty strings.
    /// </summary>
    private RenderFragment Body => __builder =>
    {
        if (!string.IsNullOrEmpty(Icon))
        {
            __builder.OpenElement(0, "i");
            __builder.AddAttribute(1, "class", $"{Icon} aui-dropdown__icon");
            __builder.AddAttribute(2, "aria-hidden", "true");
            __builder.CloseElement();
        }

        __builder.OpenElement(3, "span");
        __builder.AddAttribute(4, "class", "aui-dropdown__label");
        if (ChildContent is not null)
        {
            __builder.AddContent(5, ChildContent);
        }
        else
        {
            __builder.AddContent(6, Text);
        }
        __builder.CloseElement();

        if (!string.IsNullOrEmpty(Shortcut))
        {
            __builder.OpenElement(7, "kbd");
            __builder.AddAttribute(8, "class", "aui-dropdown__shortcut");
            __builder.AddContent(9, Shortcut);
            __builder.CloseElement();
        }
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Danger true and Class "wide" give "aui-dropdown__item is-danger wide"; with neither set,
        // the string keeps trailing spaces from the empty slots.
        var itemClass = $"aui-dropdown__item {(Danger ? "is-danger" : null)} {Class}";

        // A disabled item that has an Href falls through to the button form, so a disabled link
        // never renders a navigable href.
        if (!string.IsNullOrEmpty(Href) && !Disabled)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", itemClass);
            builder.AddAttribute(2, "role", "menuitem");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "href", Href);
            builder.AddAttribute(5, "target", Target);
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectAsync));
            builder.AddContent(7, Body);
            builder.CloseElement();
            return;
        }

        // The sequence numbers differ from the anchor branch, so the renderer treats a switch
        // between link and button as a different element.
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "type", "button");
        builder.AddAttribute(10, "class", itemClass);
        builder.AddAttribute(11, "role", "menuitem");
        builder.AddAttribute(12, "tabindex", "-1");
        // Only aria-disabled is set, not the disabled attribute, so clicks still arrive and the
        // Disabled check in SelectAsync is what ignores them.
        builder.AddAttribute(13, "aria-disabled", Disabled ? "true" : null);
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectAsync));
        builder.AddContent(15, Body);
        builder.CloseElement();
    }

    private async Task SelectAsync()
    {
        if (Disabled)
        {
            return;
        }

        await OnClick.InvokeAsync();

        // The argument is true only when the item has no Href.
        if (!KeepOpen && Parent is not null)
        {
            await Parent.CloseAsync(string.IsNullOrEmpty(Href));
        }
    }
}
