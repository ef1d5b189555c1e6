/*
 * Renders a horizontal divider for the dropdown menu, followed by an optional group heading taken
 * from Title.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Dropdown
{
    public class PelremexDropdownSeparator : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<div class=\"aui-dropdown__separator\" role=\"separator\"></div>");
            // The heading is added only for a non-empty Title; its presentation role keeps it out
            // of the menu's item semantics.
            if (!string.IsNullOrEmpty(Title))
            {
                __builder.OpenElement(1, "div");
                __builder.AddAttribute(2, "class", "aui-dropdown__group");
                __builder.AddAttribute(3, "role", "presentation");
                __builder.AddContent(4, Title);
                __builder.CloseElement();
            }
        }
        [Parameter] public string Title { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private PelremexJSInterop jsI { get; set; }
        [Inject] private IJSRuntime js { get; set; }
    }
}
