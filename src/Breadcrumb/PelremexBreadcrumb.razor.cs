/*
 * Renders a breadcrumb trail from BreadcrumbList as an ordered list inside a nav element, and
 * renders an empty nav when the list is null or empty. An entry becomes a link only when its URL
 * is not blank and it is not the final entry. Every other entry is plain text, and the final entry
 * is marked as the current page. A separator icon, whose class comes from Separator, follows every
 * entry except the last.
 */
using System.Collections.Generic;
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Breadcrumb;

public class PelremexBreadcrumb : ComponentBase
{
    [Inject]
    private NavigationManager navigationManager { get; set; }

    [Inject]
    private PelremexJSInterop jsI { get; set; }

    [Inject]
    private IJSRuntime js { get; set; }

    [Parameter]
    public List<BreadcrumbItem>? BreadcrumbList { get; set; }

    [Parameter]
    public string Separator { get; set; } = "pelremex-angle-right";
    
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "nav");
        __builder.AddAttribute(1, "class", "cont-breadcrumb");
        __builder.AddAttribute(2, "aria-label", "breadcrumb");
        __builder.AddAttribute(3, "b-lwj1e2ktck");

        // A null list gives null, and null > 0 is false, so null and empty lists both skip the ol
        // entirely.
        if (BreadcrumbList?.Count > 0)
        {
            __builder.OpenElement(4, "ol");
            __builder.AddAttribute(5, "class", "pelremex-breadcrumb-list");
            __builder.AddAttribute(6, "b-lwj1e2ktck");

            // The sequence numbers inside the loop are the same on every iteration, so Blazor's
            // diff lines up each item's frames by the same numbering.
            for (int i = 0; i < BreadcrumbList.Count; i++)
            {
                var bc = BreadcrumbList[i];
                // With three items, only index 2 counts as last, so it is never rendered as a link
                // and gets no trailing separator.
                var isLast = i == BreadcrumbList.Count - 1;

                __builder.OpenElement(7, "li");
                __builder.AddAttribute(8, "class", "pelremex-breadcrumb-item");
                __builder.AddAttribute(9, "b-lwj1e2ktck");

                // The final entry always takes the span branch even when it has a URL, so the
                // current page never links to itself.
                if (!string.IsNullOrWhiteSpace(bc.URL) && !isLast)
                {
                    __builder.OpenElement(10, "a");
                    __builder.AddAttribute(11, "href", bc.URL);
                    __builder.AddAttribute(12, "class", "breadcrumb-link");
                    __builder.AddAttribute(13, "b-lwj1e2ktck");

                    if (!string.IsNullOrWhiteSpace(bc.Icon))
                    {
                        __builder.OpenElement(14, "i");
                        __builder.AddAttribute(15, "class", "icon " + bc.Icon);
                        __builder.AddAttribute(16, "aria-hidden", "true");
                        __builder.AddAttribute(17, "b-lwj1e2ktck");
                        __builder.CloseElement();
                    }

                    __builder.AddContent(18, bc.Text);
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(19, "span");
                    __builder.AddAttribute(20, "class", "breadcrumb-text");
                    // Blazor omits an attribute whose value is null, so aria-current="page"
                    // appears only on the final entry.
                    __builder.AddAttribute(21, "aria-current", isLast ? "page" : null);
                    __builder.AddAttribute(22, "b-lwj1e2ktck");

                    if (!string.IsNullOrWhiteSpace(bc.Icon))
                    {
                        __builder.OpenElement(23, "i");
                        // For an Icon of "home", the last entry gets "icon home is-current", while
                        // earlier text-only entries get "icon home " with a trailing space.
                        __builder.AddAttribute(24, "class", "icon " + bc.Icon + " " + (isLast ? "is-current" : ""));
                        __builder.AddAttribute(25, "aria-hidden", "true");
                        __builder.AddAttribute(26, "b-lwj1e2ktck");
                        __builder.CloseElement();
                    }

                    __builder.AddContent(27, bc.Text);
                    __builder.CloseElement();
                }

                if (!isLast)
                {
                    __builder.OpenElement(28, "span");
                    __builder.AddAttribute(29, "class", "separator " + Separator);
                    __builder.AddAttribute(30, "aria-hidden", "true");
                    __builder.AddAttribute(31, "b-lwj1e2ktck");
                    __builder.CloseElement();
                }

                __builder.CloseElement(); // li
            }

            __builder.CloseElement(); // ol
        }

        __builder.CloseElement(); // nav
    }
}
