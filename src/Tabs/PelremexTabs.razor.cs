/*
 * Renders an accessible tab strip with one button per registered PelremexContentTab, followed by
 * ChildContent inside a panels div, and hands itself to descendants through a fixed
 * CascadingValue. AddTab and RemoveTab keep the list in registration order, and positions in that
 * list are the indices used by ActiveTabIndex, TabId and PanelId. Clicks and the arrow, Home and
 * End keys go through SelectAsync, which skips disabled tabs, raises ActiveTabIndexChanged and
 * asks the affected tabs to Refresh. Keyboard selection sets _focusPending, and OnAfterRenderAsync
 * then moves focus to the new button once it exists. _parameterActive keeps the last index seen,
 * so OnParametersSet can tell when the parent changed it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Tabs;

/// <summary>Contenedor de tabs accesible (tablist/tab/tabpanel, teclado, controlado).</summary>
public class PelremexTabs : ComponentBase
{
    private const string CssScope = "b-ozfop03soo";

    private readonly List<PelremexContentTab> _tabs = new List<PelremexContentTab>();
    /// <summary>
    /// Holds one slot per tab; it is rebuilt whenever the list changes and is filled by element
    /// capture during render.
    /// </summary>
    private ElementReference[] _tabRefs = Array.Empty<ElementReference>();
    /// <summary>
    /// The "N" format gives 32 hex digits and the prefix has 9 characters, so the id keeps 9 hex
    /// digits; each instance gets its own prefix for the tab and panel ids.
    /// </summary>
    private readonly string _id = $"aui-tabs-{Guid.NewGuid():N}".Substring(0, 18);
    /// <summary>
    /// Index of a button that should take focus after the next render; only keyboard navigation
    /// sets it.
    /// </summary>
    private int? _focusPending;
    /// <summary>
    /// Last ActiveTabIndex this component accepted; a different incoming value means the parent
    /// changed the selection.
    /// </summary>
    private int? _parameterActive;

    [Inject] private NavigationManager navigationManager { get; set; }
    [Inject] private PelremexJSInterop jsI { get; set; }
    [Inject] private IJSRuntime js { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public int ActiveTabIndex { get; set; }
    [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
    [Parameter] public bool Pills { get; set; }
    [Parameter] public bool KeepAlive { get; set; }
    [Parameter] public string Class { get; set; }
    [Parameter] public string AriaLabel { get; set; }

    /// <summary>
    /// For example, TabId(2) is the prefix plus "-tab-2"; each button's aria-controls points to the
    /// matching PanelId.
    /// </summary>
    internal string TabId(int index) => $"{_id}-tab-{index}";
    internal string PanelId(int index) => $"{_id}-panel-{index}";

    /// <summary>Posición de una tab en la lista (-1 si no está).</summary>
    internal int IndexOf(PelremexContentTab tab) => _tabs.IndexOf(tab);

    /// <summary>Si la tab dada es la activa.</summary>
    internal bool IsActive(PelremexContentTab tab) => _tabs.IndexOf(tab) == ActiveTabIndex;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<PelremexTabs>>(0);
        builder.AddComponentParameter(1, "Value", this);
        // With IsFixed, descendants are not re-rendered when this value is re-cascaded, so changes
        // reach the tabs only through the explicit Refresh calls.
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(inner =>
        {
            inner.OpenElement(4, "div");
            inner.AddAttribute(5, "class", "aui-tabs " + (Pills ? "aui-tabs--pills" : null) + " " + Class);
            inner.AddAttribute(6, CssScope);

            inner.OpenElement(7, "div");
            inner.AddAttribute(8, "class", "aui-tabs__list");
            inner.AddAttribute(9, "role", "tablist");
            inner.AddAttribute(10, "aria-label", AriaLabel);
            inner.AddAttribute(11, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            inner.AddAttribute(12, CssScope);

            for (int position = 0; position < _tabs.Count; position++)
            {
                // Copies the loop variable so the click lambda and the reference capture each hold
                // their own index.
                int index = position;
                PelremexContentTab tab = _tabs[position];
                bool active = index == ActiveTabIndex;

                inner.OpenElement(13, "button");
                inner.AddAttribute(14, "type", "button");
                inner.AddAttribute(15, "role", "tab");
                inner.AddAttribute(16, "id", TabId(index));
                inner.AddAttribute(17, "class", "aui-tabs__tab " + (active ? "is-active" : null));
                inner.AddAttribute(18, "aria-selected", active ? "true" : "false");
                inner.AddAttribute(19, "aria-controls", PanelId(index));
                // Roving tabindex keeps only the active button in the Tab order, and the arrow
                // keys move between the others.
                inner.AddAttribute(20, "tabindex", active ? 0 : -1);
                inner.AddAttribute(21, "disabled", tab.Disabled);
                inner.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(index)));
                inner.AddAttribute(23, CssScope);
                // Writes into _tabRefs by index; this stays in range because AddTab and RemoveTab
                // resize the array to the tab count before the re-render they request.
                inner.AddElementReferenceCapture(24, reference => _tabRefs[index] = reference);

                if (!string.IsNullOrEmpty(tab.Icon))
                {
                    inner.OpenElement(25, "i");
                    inner.AddAttribute(26, "class", tab.Icon);
                    inner.AddAttribute(27, "aria-hidden", "true");
                    inner.AddAttribute(28, CssScope);
                    inner.CloseElement();
                }

                inner.OpenElement(29, "span");
                inner.AddAttribute(30, CssScope);
                inner.AddContent(31, tab.Title);
                inner.CloseElement();

                if (!string.IsNullOrEmpty(tab.Badge))
                {
                    inner.OpenElement(32, "span");
                    inner.AddAttribute(33, "class", "aui-tabs__badge");
                    inner.AddAttribute(34, CssScope);
                    inner.AddContent(35, tab.Badge);
                    inner.CloseElement();
                }

                inner.CloseElement();
            }

            inner.CloseElement();
            inner.AddMarkupContent(36, "\r\n        ");

            inner.OpenElement(37, "div");
            inner.AddAttribute(38, "class", "aui-tabs__panels");
            inner.AddAttribute(39, CssScope);
            inner.AddContent(40, ChildContent);
            inner.CloseElement();

            inner.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // active fuera de rango → primera (con tabs registradas)
        if (_tabs.Count > 0 && (ActiveTabIndex < 0 || ActiveTabIndex >= _tabs.Count))
            ActiveTabIndex = 0;

        // si el padre cambió active por parámetro, refrescar las tabs
        if (_parameterActive.HasValue && _parameterActive.Value != ActiveTabIndex)
            foreach (var t in _tabs)
                t.Refresh();
        _parameterActive = ActiveTabIndex;
    }

    internal void AddTab(PelremexContentTab tab)
    {
        // A second registration of the same tab is ignored.
        if (!_tabs.Contains(tab))
        {
            _tabs.Add(tab);
            // The fresh array drops the old references, and the re-render requested next captures
            // them again.
            _tabRefs = new ElementReference[_tabs.Count];
            StateHasChanged();
        }
    }

    internal void RemoveTab(PelremexContentTab tab)
    {
        var removed = _tabs.IndexOf(tab);
        // Removing a tab that is not in the list finds index -1, Remove returns false, and nothing
        // changes.
        if (_tabs.Remove(tab))
        {
            // The active tab keeps its place when one before it goes; when the active one goes,
            // the tab now at its index, or the last one, takes over. The others' indices changed.
            if (removed < ActiveTabIndex || ActiveTabIndex >= _tabs.Count)
                _parameterActive = ActiveTabIndex = Math.Max(0, ActiveTabIndex - 1);
            foreach (var t in _tabs)
                t.Refresh();
            _tabRefs = new ElementReference[_tabs.Count];
            StateHasChanged();
        }
    }

    /// <summary>La tab pide re-render (p. ej. título dinámico).</summary>
    internal void Refresh() => StateHasChanged();

    /// <summary>Selecciona la pestaña en <paramref name="index"/> si no está deshabilitada.
    /// Actualiza <c>ActiveTabIndex</c> (interno) y notifica <c>ActiveTabIndexChanged</c>.</summary>
    public async Task SelectAsync(int index)
    {
        // Out-of-range, disabled or already-active indices return before anything changes, so no
        // event is raised.
        if (index < 0 || index >= _tabs.Count || _tabs[index].Disabled || index == ActiveTabIndex) return;
        var prev = ActiveTabIndex;
        ActiveTabIndex = index;
        _parameterActive = index;          // evita refrescar de nuevo en OnParametersSet
        // The parent's handler is awaited first; if it binds and passes the same index back,
        // _parameterActive already matches and OnParametersSet skips the refresh.
        await ActiveTabIndexChanged.InvokeAsync(index);
        StateHasChanged();        // re-render con la activa nueva
        // The tab that lost the selection and the one that gained it both re-render so they can
        // pick up the new IsActive result.
        if (prev >= 0 && prev < _tabs.Count) _tabs[prev].Refresh();
        _tabs[index].Refresh();            // título/ícono de la activa por si cambiaron
    }

    private async Task OnKeyDown(KeyboardEventArgs e)
    {
        // Home searches forward from -1, which finds the first enabled tab, and End searches
        // backward from Count, which finds the last one; other keys give null and are ignored.
        int? next = e.Key switch
        {
            "ArrowRight" => Next(ActiveTabIndex, 1),
            "ArrowLeft" => Next(ActiveTabIndex, -1),
            "Home" => Next(-1, 1),
            "End" => Next(_tabs.Count, -1),
            _ => null
        };
        // _focusPending is set before SelectAsync so that the render it triggers can carry the
        // focus.
        if (next.HasValue) { _focusPending = next.Value; await SelectAsync(next.Value); }
    }

    private int? Next(int from, int step)
    {
        // Checks each position once, ending with the starting one; with no tabs the loop does not
        // run, so the modulo never divides by zero.
        for (int i = 1; i <= _tabs.Count; i++)
        {
            // The second modulo is needed because % keeps the sign of the dividend: with four
            // tabs, from 0 and step -1, -1 % 4 is -1, and (-1 + 4) % 4 gives 3.
            var idx = (((from + step * i) % _tabs.Count) + _tabs.Count) % _tabs.Count;
            if (!_tabs[idx].Disabled) return idx;
        }
        return null;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The length check discards a pending index that no longer fits after tabs were removed.
        if (_focusPending.HasValue && _focusPending.Value < _tabRefs.Length)
        {
            var i = _focusPending.Value;
            _focusPending = null;
            // Focus waits until after render because the button must exist in the DOM before
            // FocusAsync can reach it.
            await _tabRefs[i].FocusAsync();
        }
    }
}
