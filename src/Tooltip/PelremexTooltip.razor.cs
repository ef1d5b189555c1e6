/*
 * Renders a wrapper span around the child content, plus a manual popover bubble span with a
 * per-instance id. Placement and delay are passed to the JS module as data attributes. The two
 * captured element references are what the module's init call receives.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelremex.Component.Basic.Tooltip;

public partial class PelremexTooltip
{
    private const string ScopeAttribute = "b-gbseqy3y2e";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "aui-tooltip " + Class);
        builder.AddAttribute(2, ScopeAttribute);
        builder.AddElementReferenceCapture(3, element => _wrapper = element);
        builder.AddContent(4, ChildContent);
        builder.AddMarkupContent(5, "\n    ");

        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "aui-tooltip__bubble");
        builder.AddAttribute(8, "id", _id);
        builder.AddAttribute(9, "role", "tooltip");
        builder.AddAttribute(10, "popover", "manual");
        // The enum member name is lowercased for the data attribute.
        builder.AddAttribute(11, "data-placement", Placement.ToString().ToLowerInvariant());
        builder.AddAttribute(12, "data-delay", Delay);
        builder.AddAttribute(13, ScopeAttribute);
        builder.AddElementReferenceCapture(14, element => _bubble = element);

        // When both are set, Content is shown and Text is ignored.
        if (Content is not null)
        {
            builder.AddContent(15, Content);
        }
        else
        {
            builder.AddContent(16, Text);
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
