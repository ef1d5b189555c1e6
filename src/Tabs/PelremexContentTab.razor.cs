/*
 * Registers a tab panel with its enclosing PelremexTabs when initialized, and removes it again on
 * disposal. It asks the parent to refresh only when a header value it passes on changes. Its
 * content is rendered only while the parent reports it active or keeps every panel alive, with the
 * parent supplying ids by index.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Tabs;

public class PelremexContentTab : ComponentBase, IDisposable
{
    [CascadingParameter] public PelremexTabs? Parent { get; set; }

    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Icon { get; set; }
    [Parameter] public string? Badge { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Inject] private NavigationManager navigationManager { get; set; } = default!;
    [Inject] private PelremexJSInterop jsI { get; set; } = default!;
    [Inject] private IJSRuntime js { get; set; } = default!;

    /// <summary>
    /// Last header values passed to the parent, used so parameter updates that change nothing skip
    /// a parent refresh.
    /// </summary>
    private (string? Title, string? Icon, string? Badge, bool Disabled) _rendered;

    protected override void OnInitialized()
    {
        if (Parent == null)
            throw new InvalidOperationException("PelremexContentTab debe ir dentro de PelremexTabs.");

        // Seeded before registering so the first OnParametersSet, which follows initialization,
        // finds no change and does not refresh needlessly.
        _rendered = (Title, Icon, Badge, Disabled);
        Parent.AddTab(this);
    }

    protected override void OnParametersSet()
    {
        var current = (Title, Icon, Badge, Disabled);
        var last = _rendered;
        if (current.Title != last.Title || current.Icon != last.Icon ||
            current.Badge != last.Badge || current.Disabled != last.Disabled)
        {
            _rendered = current;
            // Parent is non-null here because OnInitialized throws otherwise.
            Parent!.Refresh();
        }
    }

    internal void Refresh() => StateHasChanged();

    public void Dispose() => Parent?.RemoveTab(this);

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (Parent != null && (Parent.IsActive(this) || Parent.KeepAlive))
        {
            int index = Parent.IndexOf(this);
            bool active = Parent.IsActive(this);
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "aui-tabs__panel");
            __builder.AddAttribute(2, "role", "tabpanel");
            __builder.AddAttribute(3, "id", Parent.PanelId(index));
            __builder.AddAttribute(4, "aria-labelledby", Parent.TabId(index));
            __builder.AddAttribute(5, "tabindex", "0");
            // Kept-alive inactive panels stay in the DOM but hidden; Blazor omits the attribute
            // when the value is false.
            __builder.AddAttribute(6, "hidden", !active);
            __builder.AddContent(7, ChildContent);
            __builder.CloseElement();
        }
    }
}
