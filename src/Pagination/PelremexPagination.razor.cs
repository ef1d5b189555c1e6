/*
 * A Blazor pager that renders first, previous, next and last buttons, a page-number input, a
 * refresh button, an item-range label and a page-size select. OnParametersSet derives the page
 * count from ItemCount and PageSize and pulls Page into range before each render. Each user action
 * updates Page or PageSize on the component and then goes through OnRefresh, which raises
 * PaginationChange with a GridInfo holding both values. When typed input is rejected, the browser
 * field is reset through the JS interop, using element references captured while rendering.
 */
using Pelremex.Entities.Basic.UI.Grid;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelremex.Component.Basic.Pagination
{
    public class PelremexPagination : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every rendered element, including the raw icon markup,
        /// so style rules keyed on that attribute match this component's elements.
        /// </summary>
        private const string CssScope = "b-1omig1rogw";

        [Inject] private NavigationManager navigationManager { get; set; }
        /// <summary>
        /// Used only to write the current value back into the page input or page-size select after
        /// input is rejected.
        /// </summary>
        [Inject] private Pelremex.JSInterop.Base.PelremexJSInterop jsI { get; set; }
        [Inject] private IJSRuntime js { get; set; }

        /// <summary>
        /// Filled by AddElementReferenceCapture during rendering, so these hold no usable element
        /// before the first render.
        /// </summary>
        private ElementReference _pageInput;
        private ElementReference _pageSize;
        /// <summary>
        /// Recomputed in OnParametersSet and never below 1, so an empty list still shows page 1 of
        /// 1.
        /// </summary>
        private int _pageCount;

        /// <summary>
        /// A fresh GUID per instance keeps each label's for attribute tied to its own control when
        /// several pagers share one page.
        /// </summary>
        private readonly string _pageInputId = $"aui-page-input-{Guid.NewGuid():N}";
        private readonly string _pageSizeId = $"aui-page-size-{Guid.NewGuid():N}";

        /// <summary>
        /// These two flags set both the disabled attribute and the disable class on the navigation
        /// buttons.
        /// </summary>
        private bool CanGoBack => Page > 1;
        private bool CanGoForward => Page < _pageCount;

        [Parameter] public int ItemCount { set; get; }

        [Parameter] public EventCallback<GridInfo> PaginationChange { set; get; }

        [Parameter] public int Page { set; get; } = 1;

        [Parameter] public int PageSize { set; get; } = 10;

        /// <summary>
        /// An int.MaxValue entry is rendered with the TextAll caption instead of a number.
        /// </summary>
        [Parameter] public List<int> PageSizeList { set; get; } = [5, 10, 20, 50, 100];

        [Parameter] public string TextPage { set; get; }

        [Parameter] public string TextOf { set; get; }

        [Parameter] public string TextPageSize { set; get; }

        [Parameter] public string TextItem { set; get; }

        [Parameter] public string TextAll { set; get; }

        /// <summary>
        /// With Page 3, PageSize 10 and ItemCount 25, StartItem is 21 and EndItem is Math.Min(30,
        /// 25) = 25; with ItemCount 0 both are 0.
        /// </summary>
        private int StartItem => ItemCount != 0 ? (Page - 1) * PageSize + 1 : 0;
        private int EndItem => ItemCount != 0 ? Math.Min(StartItem + PageSize - 1, ItemCount) : 0;

        protected override void OnParametersSet()
        {
            // For ItemCount 25 and PageSize 10 this gives ceil(2.5) = 3; for ItemCount 0 the
            // ceiling is 0 and Math.Max raises it to 1.
            _pageCount = Math.Max(1, (int)Math.Ceiling(ItemCount / (double)PageSize));

            // The clamp changes Page only inside this component; it does not raise
            // PaginationChange.
            if (Page < 1)
                Page = 1;
            else if (Page > _pageCount)
                Page = _pageCount;
        }

        private async Task OnPageChange(ChangeEventArgs e)
        {
            // Only an integer from 1 to _pageCount is accepted, so empty, non-numeric or
            // out-of-range entries go to the else branch.
            if (int.TryParse(e.Value?.ToString(), out var n) && n > 0 && n <= _pageCount)
            {
                Page = n;
                await OnRefresh();
            }
            else
            {
                try
                {
                    // Page has not changed, so a re-render would send no new value and the field
                    // would keep the rejected text; writing it back directly restores the shown
                    // page.
                    await jsI.SetInputValue(_pageInput, Page);
                }
                catch (ObjectDisposedException) { }
                catch (JSDisconnectedException) { }
            }
        }

        private async Task OnPageSizeChange(ChangeEventArgs e)
        {
            var isValid = true;

            // Any positive integer is accepted, even one that is not in PageSizeList.
            if (int.TryParse(e.Value?.ToString(), out var n) && n > 0)
                PageSize = n;
            else
            {
                isValid = false;

                try
                {
                    await jsI.SetInputValue(_pageSize, PageSize);
                }
                catch (ObjectDisposedException) { }
                catch (JSDisconnectedException) { }
            }

            if (isValid)
            {
                // Going back to page 1 keeps the request in range, because the old page number may
                // be past the last page at the new size.
                Page = 1;
                await OnRefresh();
            }
        }

        private async Task OnPageClick(MouseEventArgs e, int page)
        {
            // Out-of-range targets and the current page are ignored, so clicking a disabled edge
            // button or the current page raises no event.
            if (page > 0 && page <= _pageCount && page != Page)
            {
                Page = page;
                await OnRefresh();
            }
        }

        /// <summary>
        /// The refresh button is also bound here, so it raises PaginationChange again with the same
        /// Page and PageSize.
        /// </summary>
        private async Task OnRefresh()
            => await PaginationChange.InvokeAsync(new GridInfo()
            {
                Page = Page,
                PageSize = PageSize
            });

        /// <summary>
        /// The outer sequence numbers are fixed literals. Each Render helper opens its own region,
        /// so its inner numbers can start at 0 without colliding with these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pelremex-cont-paged");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "orientation-l");
            builder.AddAttribute(5, CssScope);
            // The target page is passed as a delegate, so it is computed from Page when the click
            // happens, not when the button was rendered.
            RenderNavButton(builder, 6, CanGoBack, () => 1, PelremexText.FirstPage, "pelremex-to-start");
            builder.AddMarkupContent(7, " ");
            RenderNavButton(builder, 8, CanGoBack, () => Page - 1, PelremexText.PreviousPage, "pelremex-left-open-1");
            builder.AddMarkupContent(9, " ");
            RenderPageInput(builder, 10);
            builder.AddMarkupContent(11, " ");
            RenderNavButton(builder, 12, CanGoForward, () => Page + 1, PelremexText.NextPage, "pelremex-right-open-1");
            builder.AddMarkupContent(13, " ");
            RenderNavButton(builder, 14, CanGoForward, () => _pageCount, PelremexText.LastPage, "pelremex-to-end");
            builder.CloseElement();

            builder.AddMarkupContent(15, " ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "orientation-r");
            builder.AddAttribute(18, CssScope);
            RenderRefreshButton(builder, 19);
            builder.AddMarkupContent(20, " ");
            RenderItemRange(builder, 21);
            builder.AddMarkupContent(22, " ");
            RenderPageSizeSelect(builder, 23);
            builder.CloseElement();

            builder.CloseElement();
        }

        private static string IconMarkup(string icon)
            => $"<span aria-hidden=\"true\" {CssScope}><i class=\"{icon}\" {CssScope}></i></span>";

        private void RenderNavButton(RenderTreeBuilder builder, int sequence, bool enabled, Func<int> targetPage, string label, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            // When the button is enabled, the null adds nothing, leaving "page-item " with a
            // trailing space.
            builder.AddAttribute(1, "class", "page-item " + (enabled ? null : "disable-pelremex"));
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "page-link");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnPageClick(e, targetPage())));
            builder.AddAttribute(7, "aria-label", label);
            builder.AddAttribute(8, "title", label);
            // A false boolean value makes Blazor leave the disabled attribute out entirely.
            builder.AddAttribute(9, "disabled", !enabled);
            builder.AddAttribute(10, CssScope);
            builder.AddMarkupContent(11, IconMarkup(icon));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPageInput(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-item");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "input-group text-center-paged");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "class", "label-page");
            builder.AddAttribute(8, "for", _pageInputId);
            builder.AddAttribute(9, CssScope);
            // A null Text* parameter falls back to the matching PelremexText default.
            builder.AddContent(10, TextPage ?? PelremexText.Page);
            builder.CloseElement();

            builder.AddMarkupContent(11, " ");

            builder.OpenElement(12, "input");
            // The value comes from the already clamped Page, so the field never shows a number
            // outside 1 to _pageCount after parameters are set.
            builder.AddAttribute(13, "value", Page);
            builder.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnPageChange));
            builder.AddAttribute(15, "type", "number");
            builder.AddAttribute(16, "class", "form-control");
            builder.AddAttribute(17, "id", _pageInputId);
            builder.AddAttribute(18, CssScope);
            builder.AddElementReferenceCapture(19, reference => _pageInput = reference);
            builder.CloseElement();

            builder.AddMarkupContent(20, " ");
            // A null Text* parameter falls back to the matching PelremexText default, as for the
            // label above.
            builder.AddContent(21, TextOf ?? PelremexText.Of);
            builder.AddContent(22, " ");
            // The total page count is written after the "of" caption.
            builder.AddContent(23, _pageCount);

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderRefreshButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-item");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "page-link");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefresh));
            builder.AddAttribute(7, "aria-label", PelremexText.Refresh);
            builder.AddAttribute(8, "title", PelremexText.Refresh);
            builder.AddAttribute(9, CssScope);
            builder.AddMarkupContent(10, IconMarkup("pelremex-cw-1"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderItemRange(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-item");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "label");
            builder.AddAttribute(4, "class", "col-form-label");
            builder.AddAttribute(5, CssScope);
            // For Page 3, PageSize 10 and 25 items this reads "21 - 25", then the "of" caption,
            // then 25 and the items caption; with no items it starts "0 - 0".
            builder.AddContent(6, $"{StartItem} - {EndItem} {TextOf ?? PelremexText.Of} {ItemCount} {TextItem ?? PelremexText.Items}");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPageSizeSelect(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-item");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "input-group");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "class", "col-form-label");
            builder.AddAttribute(8, "for", _pageSizeId);
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, TextPageSize ?? PelremexText.PageSize);
            builder.CloseElement();

            builder.AddMarkupContent(11, " ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "input-group-append");
            builder.AddAttribute(14, CssScope);

            builder.OpenElement(15, "select");
            builder.AddAttribute(16, "id", _pageSizeId);
            builder.AddAttribute(17, "class", "");
            builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnPageSizeChange));
            // This cancels the browser's default action for the change event; the OnPageSizeChange
            // callback still runs.
            builder.AddEventPreventDefaultAttribute(19, "onchange", true);
            builder.AddAttribute(20, CssScope);
            builder.AddElementReferenceCapture(21, reference => _pageSize = reference);

            foreach (var i in PageSizeList)
            {
                string text;

                // The int.MaxValue sentinel shows as the "all" caption, and its option value is
                // still that number, so choosing it sets PageSize to int.MaxValue and the whole
                // list fits on page 1.
                if (i == int.MaxValue)
                    text = TextAll ?? PelremexText.All;
                else
                    text = $"{i}";

                builder.OpenElement(22, "option");
                builder.AddAttribute(23, "value", i);
                // Only the option equal to PageSize is marked selected; if PageSize is not in the
                // list, no option is marked.
                builder.AddAttribute(24, "selected", i == PageSize);
                builder.AddAttribute(25, CssScope);
                builder.AddContent(26, text);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
