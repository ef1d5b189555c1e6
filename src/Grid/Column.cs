/*
 * Describes one column of a PelremexGrid and supplies the markup the grid places in its header row
 * and in each data row. On initialization the column must find a cascaded grid, registers itself
 * there, and unregisters on Dispose. Every parameter set re-resolves the bound member path, the
 * width style and the kind of filter control, and RenderHeader and RenderCell read that cached
 * state. Sort clicks and filter edits are passed back to the grid through SortByColumnAsync and
 * ApplyFilterAsync, while the current filter value and a key counter stay in the column.
 */
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Pelremex.Component.Basic.Form;
using Pelremex.Entities.Basic.UI.Grid;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Grid;

/// <summary>
/// Column that registers itself with the enclosing PelremexGrid and renders its own header and cells
/// through RenderHeader and RenderCell; it draws nothing of its own.
/// </summary>
public class Column<TItem> : ComponentBase, IDisposable
{
    private string _widthStyle = string.Empty;
    /// <summary>
    /// Unique per instance, so header cells can be picked out in the browser separately from every
    /// other column.
    /// </summary>
    private readonly string _resizeClass = $"interactive-{Guid.NewGuid():N}";
    /// <summary>
    /// A "c" prefix plus the first eight hex digits of a new Guid, giving nine characters; used
    /// only when there is neither an Id nor a member path.
    /// </summary>
    private readonly string _defaultKey = $"c{Guid.NewGuid():N}"[..9];
    /// <summary>
    /// Any character outside letters, digits, underscore and hyphen becomes a hyphen, for example
    /// "Address.City" becomes "Address-City".
    /// </summary>
    private static readonly Regex InvalidKeyChars = new("[^a-zA-Z0-9_-]", RegexOptions.Compiled);
    private GridMember<TItem>? _member;
    private string? _inputType;
    private List<object>? _enumValues;
    private object? _filterValue;
    /// <summary>
    /// Used as the render key of the filter control; raising it makes Blazor discard and rebuild
    /// that control.
    /// </summary>
    private int _filterVersion;
    [Inject] private NavigationManager navigationManager { get; set; }
    [Inject] private PelremexJSInterop jsI { get; set; }
    [Inject] private IJSRuntime js { get; set; }

    [CascadingParameter] private PelremexGrid<TItem>? Grid { get; set; }
    [Parameter] public string? Id { get; set; }
    [Parameter] public string Width { get; set; } = "auto";
    [Parameter] public bool Resizable { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public Expression<Func<TItem, object?>>? Field { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public string? Format { get; set; }
    [Parameter] public object? DefaultValue { get; set; }
    [Parameter] public string? ClassHead { get; set; }
    [Parameter] public string? ClassRow { get; set; }
    [Parameter] public Type? TypeOf { get; set; }
    [Parameter] public RenderFragment<TItem>? ChildContent { get; set; }
    [Parameter] public bool Sortable { get; set; }
    [Parameter] public bool Filtrable { get; set; }
    [Parameter] public string? FilterPlaceholder { get; set; }
    [Parameter] public Func<TItem, object?>? Value { get; set; }
    [Parameter] public bool? SmartFilter { get; set; }

    internal string? MemberPath { get; private set; }
    internal GridMember<TItem>? Member => _member;
    /// <summary>
    /// Precedence is Id, then MemberPath, then the random default key, with Id and path sanitized
    /// by InvalidKeyChars.
    /// </summary>
    internal string ColumnKey => string.IsNullOrWhiteSpace(Id)
        ? (string.IsNullOrWhiteSpace(MemberPath) ? _defaultKey : InvalidKeyChars.Replace(MemberPath, "-"))
        : InvalidKeyChars.Replace(Id, "-");
    /// <summary>
    /// The column's own SmartFilter wins, then the grid's setting, and false when neither is set.
    /// </summary>
    internal bool UsesSmartFilter => SmartFilter ?? Grid?.SmartFilter ?? false;
    internal bool FilterIsText => _inputType == "text";
    internal string ResizeClass => _resizeClass;
    internal bool ResizeInitialized { get; set; }
    /// <summary>
    /// Sorting and filtering both need a member path to send to the grid, and filtering also needs
    /// a supported input type.
    /// </summary>
    private bool IsSortable => Sortable && MemberPath is not null;
    private bool IsFilterable => Filtrable && MemberPath is not null && _inputType is not null;

    protected override void OnInitialized()
    {
        if (Grid is null)
        {
            throw new InvalidOperationException("Column debe usarse dentro de <Columns> de un PelremexGrid.");
        }
        Grid.AddColumn(this);
        // DefaultValue is read only here, so it seeds the filter once and later changes to it are
        // ignored.
        if (DefaultValue is not null)
        {
            _filterValue = DefaultValue;
        }
    }

    protected override void OnParametersSet()
    {
        // The Field expression takes priority, and a blank Name leaves the column unbound, which
        // disables sorting and filtering.
        MemberPath = GridAccessor<TItem>.GetPath(Field) ?? (string.IsNullOrWhiteSpace(Name) ? null : Name);
        // A Value delegate is wrapped only when a path exists to name it, using TypeOf or object
        // as its type; otherwise the member is looked up by path.
        _member = Value is not null && MemberPath is not null
            ? new GridMember<TItem>(MemberPath, TypeOf ?? typeof(object), Value)
            : GridAccessor<TItem>.Get(MemberPath);
        // Example: Width "auto", Resizable, key "Price" gives "width: var(--aui-w-Price, auto);
        // min-width: max(48px, var(--aui-w-Price, 120px));", while Width "200px" without resizing
        // gives only "width: var(--aui-w-Price, 200px);".
        bool autoWidth = string.IsNullOrWhiteSpace(Width) || Width == "auto";
        string cssVariable = "--aui-w-" + ColumnKey;
        string? minWidth = autoWidth
            ? (Resizable ? "max(48px, var(" + cssVariable + ", 120px))" : "var(" + cssVariable + ", 120px)")
            : (Resizable ? "48px" : null);
        _widthStyle = "width: var(" + cssVariable + ", " + (autoWidth ? "auto" : Width) + ");" + (minWidth is null ? "" : " min-width: " + minWidth + ";");
        // The filter type comes from TypeOf first, then the member's type, and falls back to
        // string.
        var type = TypeOf ?? _member?.Type ?? typeof(string);
        _inputType = Filtrable ? GetInputType(type) : null;
        // Smart filtering turns every typed input into free text, but checkbox and enum select
        // keep their own controls.
        if (Filtrable && UsesSmartFilter && _inputType is not ("checkbox" or "select"))
        {
            _inputType = "text";
        }
        // Enum values are computed once and then cached, and Nullable enums are unwrapped before
        // Enum.GetValues.
        if (_inputType == "select" && _enumValues is null)
        {
            var enumType = Nullable.GetUnderlyingType(type) ?? type;
            _enumValues = Enum.GetValues(enumType).Cast<object>().ToList();
        }
    }

    /// <summary>
    /// Returns null when the column is unbound or has no value, so only columns with a DefaultValue
    /// or a current filter contribute.
    /// </summary>
    internal FilterInfo? GetInitialFilter() => MemberPath is null || _filterValue is null
        ? null
        : new FilterInfo { ColumnFilter = MemberPath, ValueFilter = _filterValue.ToString() };
    private async Task Order()
    {
        if (IsSortable && Grid is not null)
            await Grid.SortByColumnAsync(this);
    }

    private async Task OnFilter(ChangeEventArgs e)
    {
        // An empty string counts as no filter, so the clear button disappears, while other values
        // such as bool or enum keep their type.
        _filterValue = e.Value is string text && string.IsNullOrEmpty(text) ? null : e.Value;
        if (Grid is not null && MemberPath is not null)
        {
            await Grid.ApplyFilterAsync(new FilterInfo
            {
                ColumnFilter = MemberPath,
                ValueFilter = _filterValue?.ToString()
            });
        }
    }

    /// <summary>
    /// Adapts the checkbox's bool callback to the shared OnFilter path.
    /// </summary>
    private Task OnFilterBool(bool value) =>
        OnFilter(new ChangeEventArgs
        {
            Value = value
        });
    private async Task ClearFilter()
    {
        _filterValue = null;
        // Bumping the version rekeys the filter control so it is recreated empty instead of
        // keeping text the user typed.
        _filterVersion++;
        if (Grid is not null && MemberPath is not null)
            await Grid.ApplyFilterAsync(new FilterInfo 
                { 
                    ColumnFilter = MemberPath, 
                    ValueFilter = string.Empty 
                });
    }

    /// <summary>
    /// Nullable types are unwrapped first, so int? maps like int; any type not listed, such as byte
    /// or Guid, returns null and leaves the column unfilterable.
    /// </summary>
    private static string? GetInputType(Type type)
    {
        var t = Nullable.GetUnderlyingType(type) ?? type;
        if (t == typeof(string))
        {
            return "text";
        }
        if (t == typeof(int) || t == typeof(long) || t == typeof(short) ||
            t == typeof(decimal) || t == typeof(double) || t == typeof(float))
        {
            return "number";
        }
        if (t == typeof(DateOnly)) return "date";
        if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) return "datetime-local";
        if (t == typeof(TimeSpan) || t == typeof(TimeOnly)) return "time";
        if (t == typeof(bool)) return "checkbox";
        if (t.IsEnum) return "select";
        return null;
    }

    /// <summary>
    /// Unregisters from the grid; Grid can be null only if initialization threw before registering.
    /// </summary>
    public void Dispose() => Grid?.RemoveColumn(this);
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }

    internal void RenderHeader(RenderTreeBuilder __builder)
    {
        // A null aria-sort makes Blazor omit the attribute on unsorted columns.
        var direction = Grid?.GetSortDirection(this) ?? SortDirection.None;
        string? ariaSort = direction == SortDirection.Asc ? "ascending" : direction == SortDirection.Desc ? "descending" : null;
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "title-cell-grid " + _resizeClass + " " + (Resizable ? "aui-col-resizable" : null) + " " + ClassHead);
        __builder.AddAttribute(2, "role", "columnheader");
        __builder.AddAttribute(3, "aria-sort", ariaSort);
        __builder.AddAttribute(4, "data-aui-col", ColumnKey);
        __builder.AddAttribute(5, "style", _widthStyle);
        // Sortable headers render the title inside a button that calls Order, with an arrow icon
        // only while sorted ascending or descending.
        if (IsSortable)
        {
            __builder.OpenElement(7, "button");
            __builder.AddAttribute(8, "type", "button");
            __builder.AddAttribute(9, "class", "aui-reset-button col-info sortable");
            __builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Order));
            __builder.OpenElement(12, "span");
            __builder.AddAttribute(13, "class", "info-title");
            __builder.AddAttribute(14, "title", Title);
            __builder.AddContent(16, Title);
            __builder.CloseElement();
            if (direction == SortDirection.Asc)
            {
                __builder.AddMarkupContent(17, "<i class=\"pelremex-sort-alt-up\" aria-hidden=\"true\"></i>");
            }
            else if (direction == SortDirection.Desc)
            {
                __builder.AddMarkupContent(18, "<i class=\"pelremex-sort-alt-down\" aria-hidden=\"true\"></i>");
            }

            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "col-info");
            __builder.OpenElement(22, "span");
            __builder.AddAttribute(23, "class", "full-info-title");
            __builder.AddAttribute(24, "title", Title);
            __builder.AddContent(26, Title);
            __builder.CloseElement();
            __builder.CloseElement();
        }
        if (IsFilterable)
        {
            __builder.OpenElement(27, "div");
            __builder.AddAttribute(28, "class", "filter-grid-cell");
            // Enums get a combo box, bools a checkbox, and every other supported type a native
            // input of the mapped type.
            if (_inputType == "select")
            {
                __builder.OpenComponent<PelremexComboBox<object>>(30);
                __builder.AddComponentParameter(31, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnFilter));
                __builder.AddComponentParameter(32, "DataList", _enumValues);
                __builder.AddComponentParameter(33, "InitialValue", _filterValue);
                __builder.AddComponentParameter(34, "Class", "personal-grid");
                __builder.AddComponentParameter(35, "Placeholder", FilterPlaceholder);
                // Keyed by the version so ClearFilter resets the combo box's internal selection.
                __builder.SetKey(_filterVersion);
                __builder.CloseComponent();
            }
            else if (_inputType == "checkbox")
            {
                __builder.OpenComponent<PelremexCheckbox>(36);
                __builder.AddComponentParameter(37, "AriaLabel", Title);
                // The checkbox shows checked only when the stored filter is the bool true.
                __builder.AddComponentParameter(38, "Value", _filterValue is bool value && value);
                __builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnFilterBool));
                __builder.SetKey(_filterVersion);
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenElement(40, "input");
                __builder.AddAttribute(41, "type", _inputType);
                __builder.AddAttribute(42, "value", _filterValue);
                __builder.AddAttribute(43, "class", UsesSmartFilter ? "aui-grid-smart-filter" : null);
                __builder.AddAttribute(44, "placeholder", FilterPlaceholder ?? (UsesSmartFilter ? PelremexText.SmartFilterPlaceholder : null));
                __builder.AddAttribute(45, "aria-label", UsesSmartFilter ? Title + ". " + PelremexText.SmartFilterHelp : Title);
                // onchange fires when the input commits, not on each keystroke, so the grid is
                // filtered once per edit.
                __builder.AddAttribute(46, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnFilter));
                __builder.SetKey(_filterVersion);
                __builder.CloseElement();
            }
            // With a value the clear button is live; otherwise an inactive icon holds its place so
            // header layout does not shift.
            if (_filterValue is not null)
            {
                __builder.OpenElement(48, "button");
                __builder.AddAttribute(49, "type", "button");
                __builder.AddAttribute(50, "class", "aui-reset-button icon-clear-filter");
                __builder.AddAttribute(51, "title", PelremexText.ClearFilter);
                __builder.AddAttribute(52, "aria-label", PelremexText.ClearFilter);
                __builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
                __builder.AddMarkupContent(55, "<i class=\"pelremex-trash\" aria-hidden=\"true\"></i>");
                __builder.CloseElement();
            }
            else
            {
                __builder.AddMarkupContent(56, "<div class=\"icon-clear-filter in-active-ic\" aria-hidden=\"true\"><i class=\"pelremex-trash-empty\"></i></div>");
            }
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }

    /// <summary>
    /// ChildContent takes priority over the bound member, and a column with neither renders an
    /// empty cell.
    /// </summary>
    internal void RenderCell(RenderTreeBuilder __builder, TItem item)
    {
        __builder.OpenElement(57, "div");
        __builder.AddAttribute(58, "class", "cell-grid " + ClassRow + " overflow-hidden");
        __builder.AddAttribute(59, "role", "cell");
        __builder.AddAttribute(60, "data-aui-col", ColumnKey);
        // Shares the header's width style so the cells line up with their column header.
        __builder.AddAttribute(61, "style", _widthStyle);
        if (ChildContent is not null)
        {
            __builder.OpenElement(63, "div");
            __builder.AddAttribute(64, "class", "aui-cell-in");
            __builder.AddContent(66, ChildContent(item));
            __builder.CloseElement();
        }
        else if (_member is not null)
        {
            __builder.OpenElement(67, "div");
            __builder.AddAttribute(68, "class", "aui-cell-in aui-cell-text");
            // The member's value for this row is turned into display text using the optional
            // Format string.
            __builder.AddContent(70, GridValue.ToDisplayText(_member.Get(item), Format));
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
