/*
 * Shows a loading overlay while Status is true by rendering a wrapper div holding a LoadOverlay
 * child, which receives this component's Special, Icon, Status and size parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelremex.Component.Basic.Load
{
    public class Load : ComponentBase
    {
        [Parameter]
        public bool Status { get; set; }
        [Parameter]
        public bool Special { get; set; }
        [Parameter]
        public int WidthAndHeightLoad { get; set; } = 150;
        [Parameter]
        public string Icon { get; set; } = "pelremex-spin1";
        [Inject]
        NavigationManager navigationManager { get; set; }
        [Inject]
        JSInterop.Base.PelremexJSInterop jsI { get; set; }
        [Inject]
        Microsoft.JSInterop.IJSRuntime js { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With Status false the render tree is empty, so toggling Status adds or removes the
            // whole overlay.
            if (Status)
            {
                // Blazor's diffing matches elements by these fixed sequence numbers, so keep them
                // as constant literals when editing.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "con-all-load");
                builder.AddAttribute(2, "b-ueon3mh8vz");
                builder.OpenComponent<LoadOverlay>(3);
                builder.AddAttribute(4, "Special", Special);
                builder.AddAttribute(5, "Icon", Icon);
                // Status is always true here, because this branch only runs when it is set.
                builder.AddAttribute(6, "Status", Status);
                builder.AddAttribute(7, "WidthAndHeightLoad", WidthAndHeightLoad);
                // This overlay always passes IsPartial false, so LoadOverlay draws the full-area form
                // rather than a partial one.
                builder.AddAttribute(8, "IsPartial", false);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
    }
}
