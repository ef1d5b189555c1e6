using Pelremex.Component.Basic.Form;
using Pelremex.Component.Basic.Load;
using Pelremex.Component.Basic.Pagination;
using Pelremex.Entities.Basic.UI.Grid;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelremex.JSInterop.Base;

namespace Pelremex.Component.Basic.Grid
{
    [CascadingTypeParameter(nameof(TItem))]
    public partial class PelremexGrid<TItem>: ComponentBase, IAsyncDisposable
    {
        private readonly List<Column<TItem>> _columns = new();
        private readonly GridInfo _gridInfo = new() { Page = 1 };
        private List<TItem> _pageItems = new();
        private List<TItem> _viewItems = new();
        /// <summary>
        /// Starts true so the "no data" message doesn't appear before the first load.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// -1 makes the first parameter pass always copy PageSize.
        /// </summary>
        private int _lastPageSizeParameter = -1;
        private Dictionary<string, double> _widths=new(StringComparer.Ordinal);
        private int _totalItems;
        /// <summary>
        /// The pager stays hidden until the first load sets the item count.
        /// </summary>
        private bool _loaded;
        private bool _initialized;
        private bool _isRefreshing;
        /// <summary>
        /// Both collections are always updated together through the same row key.
        /// </summary>
        private readonly HashSet<object> _selectedKeys = new();
        private readonly Dictionary<object, TItem> _selectedItems = new();

        // RefreshGrid puede volver a invocarse antes de que un refresco en curso termine.
        // No lanzamos un segundo ReadServerData en paralelo, sino que lo marcamos y el bucle
        // de abajo hace un repaso más al terminar.
        private bool _refreshPending;

        // Si durante el bucle se pide resetear la selección, se eleva. Nunca se baja.
        private bool _refreshPendingResetSelection;

        // Snapshot del último dataset visto: referencia, conteo y DataVersion.
        private object _lastDataVersion;
        private object _lastDataReference;
        private int _lastDataCount;

        // El plumbing de filas —clic, selección, redimensionado— vive en el módulo
        // (PelremexGrid.razor.js). Lo cargamos solo cuando alguna característica lo necesita.
        private ElementReference _gridRef;
        private IJSObjectReference? _module;
        private DotNetObjectReference<PelremexGrid<TItem>>? _selfRef;
        private bool _moduleAttached;
        private IReadOnlyDictionary<string, double>? _lastWidthsParameter;

        [Parameter] public bool Pageable { get; set; } = true;
        [Parameter] public bool ShowLoad { get; set; } = true;
        [Parameter] public string IconLoad { get; set; } = "pelremex-spin5";
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public float RowHeight { get; set; } = 41f;
        [Parameter] public int OverscanCount { get; set; } = 5;
        [Parameter] public List<int> PageSizeList { get; set; } = new() { 5, 10, 20, 50, 100, int.MaxValue };
        [Parameter] public IEnumerable<TItem>? Data { get; set; }

        // Cambiar este valor fuerza un refresco aunque la referencia de Data no cambie,
        // p. ej. cuando la colección se muta en sitio.
        [Parameter] public object? DataVersion { get; set; }

        [Parameter] public EventCallback<GridResponse<TItem>> ReadItems { get; set; }
        [Parameter] public RenderFragment? Columns { get; set; }
        [Parameter] public RenderFragment? Options { get; set; }
        [Parameter] public bool Selectable { get; set; }
        [Parameter] public EventCallback<List<TItem>> OnSelected { get; set; }
        [Parameter] public EventCallback<PelremexGridView<TItem>> OnViewChanged { get; set; }
        [Parameter] public Func<TItem, object>? KeySelector { get; set; }
        [Parameter] public bool Virtualize { get; set; }
        [Parameter] public string? NoSearchResultText { get; set; }
        [Parameter] public string? PagePaginationText { get; set; }
        [Parameter] public string? OfPaginationText { get; set; }
        [Parameter] public string? PageSizePaginationText { get; set; }
        [Parameter] public string? ItemPaginationText { get; set; }
        [Parameter] public string? AllPaginationText { get; set; }
        [Parameter] public string? SelectAllText { get; set; }
        [Parameter] public string? SelectRowText { get; set; }
        [Parameter] public bool SmartFilter { get; set; }

        // Apto para enlace bidireccional (@bind-ColumnWidths): se notifica cuando el
        // usuario termina de arrastrar un divisor.
        [Parameter] public IReadOnlyDictionary<string, double>? ColumnWidths { get; set; }

        [Parameter] public EventCallback<IReadOnlyDictionary<string, double>> ColumnWidthsChanged { get; set; }

        // Clic y doble clic sobre una fila.
        [Parameter] public EventCallback<TItem> OnRowClick { get; set; }
        [Parameter] public EventCallback<TItem> OnRowDoubleClick { get; set; }

        /// <summary>El clic sobre la fila (no sobre una casilla) marca o desmarca.</summary>
        [Parameter] public bool SelectOnRowClick { get; set; }

        /// <summary>Solo un elemento seleccionado a la vez: marcar una fila desmarca las demás.</summary>
        [Parameter] public bool SingleSelection { get; set; }

        /// <summary>
        /// La columna de las casillas de selección se muestra por defecto cuando el grid es
        /// seleccionable, pero poner este a false la oculta aunque <see cref="Selectable"/>
        /// siga activo: el clic sobre fila sigue marcando la fila, solo que ya no hay casilla
        /// ni columna «seleccionar todo».
        /// </summary>
        [Parameter] public bool ShowSelectionColumn { get; set; } = true;

        [Parameter] public Func<TItem, string?>? RowClass { get; set; }

        [Inject]
        private NavigationManager navigationManager { get; set; } = default!;

        [Inject]
        private PelremexJSInterop jsI { get; set; } = default!;

        [Inject]
        private IJSRuntime js { get; set; } = default!;

        /// <summary>
        /// Ruta virtual del script de interop del grid.
        /// </summary>
        private static readonly string ModulePath =
            PelremexModule.Path("./_content/Pelremex.Component.Basic/Grid/PelremexGrid.razor.js");

        public GridInfo GridInfo => _gridInfo;
        public IReadOnlyList<TItem> CurrentPageItems => _pageItems;
        public IReadOnlyList<TItem> FilteredItems => _viewItems;
        public IReadOnlyList<TItem> SelectedItems => _selectedItems.Values.ToList();
        public IReadOnlyDictionary<string, double> CurrentColumnWidths => _widths;

        // Las filas son clicables si hay algún delegado de clic suscrito o si el clic
        // sobre la fila marca la selección.
        private bool RowsClickable => OnRowClick.HasDelegate || OnRowDoubleClick.HasDelegate
            || (Selectable && SelectOnRowClick);

        /// <summary>
        /// Las casillas aparecen si el grid es seleccionable Y la columna está activada
        /// (por defecto sí, ver el parámetro).
        /// </summary>
        private bool ShowCheckboxes => Selectable && ShowSelectionColumn;

        private bool NeedsModule => RowsClickable || ColumnWidthsChanged.HasDelegate;

        private string? GridStyle
        {
            get
            {
                if (_widths.Count == 0) return null;

                // Emits one CSS custom property per column, such as "--aui-w-name:120.46px;".
                // Invariant culture keeps the decimal point a dot in every UI culture.
                return string.Concat(_widths.Select(w =>
                    $"--aui-w-{w.Key}:{w.Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}px;"));
            }
        }

        private string RowCss(TItem item)
        {
            var css = "pelremex-grid-body-row";
            if (RowsClickable) css += " aui-grid-row-clickable";
            if (Selectable && IsItemSelected(item)) css += " is-selected";

            var custom = RowClass?.Invoke(item);
            if (!string.IsNullOrEmpty(custom)) css = $"{css} {custom}";

            return css;
        }

        internal void AddColumn(Column<TItem> column)
        {
            if (!_columns.Contains(column)) _columns.Add(column);
        }

        internal void RemoveColumn(Column<TItem> column)
        {
            if (!_columns.Remove(column)) return;

            // Se quita el filtro que apuntaba a la columna eliminada.
            _gridInfo.FilterInfo?.RemoveAll(f => f.ColumnFilter == column.MemberPath);

            StateHasChanged();
        }

        internal SortDirection GetSortDirection(Column<TItem> column)
        {
            var sort = _gridInfo.SortInfo;

            return sort != null && sort.ColumnSort == column.MemberPath
                ? sort.SortDirection
                : SortDirection.None;
        }

        internal async Task SortByColumnAsync(Column<TItem> column)
        {
            var current = GetSortDirection(column);
            // Cycles None → Asc → Desc → None. Only one column sorts at a time, so a different
            // column always starts at Asc.
            var next = current switch
            {
                SortDirection.None => SortDirection.Asc,
                SortDirection.Asc => SortDirection.Desc,
                _ => SortDirection.None
            };

            _gridInfo.SortInfo = next == SortDirection.None
                ? null
                : new SortInfo { ColumnSort = column.MemberPath, SortDirection = next };

            await RefreshAndRenderAsync();
        }

        internal async Task ApplyFilterAsync(FilterInfo filter)
        {
            SetFilter(filter);
            // A new filter can shrink the result, so paging restarts at page 1.
            _gridInfo.Page = 1;
            await RefreshAndRenderAsync();
        }

        private void SetFilter(FilterInfo filter)
        {
            _gridInfo.FilterInfo ??= new();
            var idx = _gridInfo.FilterInfo.FindIndex(x => x.ColumnFilter == filter.ColumnFilter);

            // Valor vacío = quitar el filtro.
            if (string.IsNullOrEmpty(filter.ValueFilter))
            {
                if (idx >= 0) _gridInfo.FilterInfo.RemoveAt(idx);
                return;
            }

            if (idx >= 0)
                _gridInfo.FilterInfo[idx] = filter;
            else
                _gridInfo.FilterInfo.Add(filter);
        }

        protected override async Task OnParametersSetAsync()
        {
            if (!ReferenceEquals(_lastWidthsParameter, ColumnWidths))
            {
                _lastWidthsParameter = ColumnWidths;
                // Copied so that later width changes never write into the caller's dictionary.
                _widths = ColumnWidths == null
                    ? new Dictionary<string, double>(StringComparer.Ordinal)
                    : new Dictionary<string, double>(ColumnWidths, StringComparer.Ordinal);
            }

            // PageSize is copied only when the parameter itself changes, so a size picked in the
            // pager survives parent re-renders.
            if (_lastPageSizeParameter != PageSize)
            {
                _gridInfo.PageSize = PageSize;
                _lastPageSizeParameter = PageSize;
            }

            // Igualar solo por referencia oculta los cambios in-place; el conteo se suma
            // porque una lista puede mantener la referencia al añadir o quitar un elemento.
            // Se calcula sin materializar la colección.
            int dataCount =
                Data is IReadOnlyCollection<TItem> readOnly ? readOnly.Count
                : Data is ICollection<TItem> collection     ? collection.Count
                : Data == null                              ? 0
                : -1;

            var datasetChanged = !ReferenceEquals(_lastDataReference, Data)
                || _lastDataCount != dataCount
                || !Equals(_lastDataVersion, DataVersion);

            _lastDataReference = Data;
            _lastDataCount = dataCount;
            _lastDataVersion = DataVersion;

            // Before the first render, columns have not registered yet, so the first load waits
            // for OnAfterRenderAsync.
            if (_initialized && datasetChanged)
                await RefreshGrid(resetSelection: false);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Column initial filters must be in place before the first load, or the first page
                // would be unfiltered.
                foreach (var filter in _columns.Select(c => c.GetInitialFilter()).OfType<FilterInfo>())
                    SetFilter(filter);

                _initialized = true;
                await RefreshGrid(resetSelection: false);
                // OnAfterRenderAsync does not re-render by itself, so the loaded data needs an
                // explicit render.
                StateHasChanged();
            }

            // The module is imported lazily and attached once. On a disconnected circuit,
            // _moduleAttached stays false and the next render tries again.
            if (NeedsModule && !_moduleAttached)
            {
                try
                {
                    _module ??= await js.InvokeAsync<IJSObjectReference>("import", ModulePath);
                    _selfRef ??= DotNetObjectReference.Create(this);

                    await _module.InvokeVoidAsync("attach", _gridRef, _selfRef,
                        RowsClickable, ColumnWidthsChanged.HasDelegate);
                    _moduleAttached = true;
                }
                catch (JSDisconnectedException) { }
            }

            // Se engancha solo lo nuevo: las columnas ya registradas se quedan como están.
            foreach (var column in _columns.Where(c => c.Resizable && !c.ResizeInitialized))
            {
                try
                {
                    await jsI.ResizableColumn($".{column.ResizeClass}");
                    column.ResizeInitialized = true;
                }
                catch (JSDisconnectedException) { }
            }
        }

        private async Task OnPaginationChange(int page, int pageSize)
        {
            _gridInfo.Page = page;
            _gridInfo.PageSize = pageSize;
            await RefreshGrid(resetSelection: false);
        }

        private async Task RefreshAndRenderAsync()
        {
            await RefreshGrid(resetSelection: false);
            StateHasChanged();
        }

        /// <summary>
        /// Re-entrant calls don't start a second read. They set the pending flags, and the running
        /// loop makes one more pass with the latest parameters. OnViewChanged fires once, after the
        /// last pass.
        /// </summary>
        public async Task RefreshGrid(bool resetSelection = true)
        {
            if (_isRefreshing)
            {
                // Se marca un refresco pendiente para releer con los parámetros más recientes.
                _refreshPending = true;
                _refreshPendingResetSelection |= resetSelection;
                return;
            }
            _isRefreshing = true;

            try
            {
                bool reset = resetSelection;

                do
                {
                    _refreshPending = false;
                    _refreshPendingResetSelection = false;
                    _loading = true;

                    if (ReadItems.HasDelegate)
                    {
                        // Renders before awaiting the server so the loading indicator shows.
                        StateHasChanged();
                        await ReadServerData();

                        // If the server total shrank below the requested page, clamp and read
                        // again. For example, 25 items at page size 10 give 3 pages, so page 5
                        // becomes 3. An empty result gives page 1.
                        var pageCount = GetPageCount(_totalItems);
                        if (_gridInfo.Page > pageCount)
                        {
                            _gridInfo.Page = pageCount;
                            await ReadServerData();
                        }
                    }
                    else
                    {
                        ReadLocalData();
                    }

                    if (Selectable && reset)
                    {
                        _selectedKeys.Clear();
                        _selectedItems.Clear();
                    }

                    _loading = false;
                    _loaded = true;

                    // Usa el valor posiblemente elevado durante el bucle, no la variable
                    // local `resetSelection` que solo recibe la primera llamada.
                    reset = _refreshPendingResetSelection;
                }
                while (_refreshPending);
            }
            finally
            {
                _isRefreshing = false;
            }

            if (OnViewChanged.HasDelegate)
                await OnViewChanged.InvokeAsync(new PelremexGridView<TItem>(_viewItems, _pageItems, _totalItems));
        }

        private int GetPageCount(int totalItems)
        {
            var pageSize = _gridInfo.PageSize <= 0 ? 10 : _gridInfo.PageSize;
            // 21 items at size 10 give 3 pages, and 0 items still give 1. A non-positive page size
            // falls back to 10.
            return Math.Max(1, (int)Math.Ceiling(totalItems / (double)pageSize));
        }

        private async Task ReadServerData()
        {
            var request = new GridResponse<TItem>
            {
                GridInfo = _gridInfo,
                PelremexPaginatedResponse = new()
            };

            await ReadItems.InvokeAsync(request);

            var response = request.PelremexPaginatedResponse;

            // A returned List is reused as is, and anything else is copied. In server mode the
            // view is only the current page.
            _pageItems = response?.PageItems as List<TItem>
                ?? response?.PageItems?.ToList()
                ?? new();
            _viewItems = _pageItems;
            _totalItems = response?.TotalItems ?? 0;
        }

        private void ReadLocalData()
        {
            var source = Data ?? Enumerable.Empty<TItem>();
            var hasFilters = _gridInfo.FilterInfo is { Count: > 0 };

            if (hasFilters)
            {
                // Un filtro cuyo campo no existe o cuyo valor está vacío se ignora.
                var filters = _gridInfo.FilterInfo.Select(filter =>
                        new
                        {
                            Member = FindColumn(filter.ColumnFilter)?.Member
                                ?? GridAccessor<TItem>.Get(filter.ColumnFilter),
                            Value = filter.ValueFilter,
                            Column = FindColumn(filter.ColumnFilter)
                        })
                    .Where(f => f.Member != null
                        && !string.IsNullOrEmpty(f.Value))
                    .ToList();

                foreach (var f in filters)
                {
                    var value = f.Value;

                    // Con búsqueda inteligente, los campos de texto filtran por condiciones;
                    // el resto conserva el filtrado por contenido.
                    if (f.Column?.UsesSmartFilter == true && f.Column.FilterIsText)
                    {
                        var conditions = GridFilter.Parse(value);
                        // Each foreach iteration has its own f and value, so every deferred Where
                        // keeps its own filter. Separate filters are combined with AND, while
                        // smart-filter conditions within one filter are combined with OR.
                        source = source.Where(item =>
                        {
                            var cell = f.Member!.Get(item);
                            return conditions.Count == 0 || conditions.Any(c => GridFilter.Matches(cell, c));
                        });

                        continue;
                    }

                    // Date-time filter text uses a space where the input sends "T".
                    if (f.Member!.UnderlyingType == typeof(DateTime)
                        || f.Member.UnderlyingType == typeof(DateTimeOffset))
                    {
                        // El input de fecha-hora pone una "T", la columna un espacio.
                        value = value.Replace('T', ' ');
                    }

                    source = source.Where(item =>
                    {
                        var text = GridValue.ToFilterText(f.Member.Get(item));
                        if (text is null) return false;

                        return text.Contains(value, StringComparison.OrdinalIgnoreCase);
                    });
                }
            }

            var sortInfo = _gridInfo.SortInfo;
            if (sortInfo != null && sortInfo.SortDirection != SortDirection.None)
            {
                var sortMember = FindColumn(sortInfo.ColumnSort)?.Member
                    ?? GridAccessor<TItem>.Get(sortInfo.ColumnSort);

                if (sortMember != null)
                {
                    source = sortInfo.SortDirection == SortDirection.Desc
                        ? source.OrderByDescending(sortMember.Get, GridValue.Comparer)
                        : source.OrderBy(sortMember.Get, GridValue.Comparer);
                }
            }

            // Without filters or sort, a List source is used directly, so the view can be the
            // caller's own list.
            var all = source as List<TItem> ?? source.ToList();
            _viewItems = all;
            _totalItems = all.Count;

            if (!Pageable)
            {
                _pageItems = all;
                return;
            }

            var pageSize = _gridInfo.PageSize <= 0 ? 10 : _gridInfo.PageSize;
            // Keeps the page inside 1..pageCount after filtering. 25 items at size 10 with page 4
            // becomes page 3.
            _gridInfo.Page = Math.Clamp(_gridInfo.Page, 1, GetPageCount(_totalItems));

            // The page is already clamped, so the skip is below the total. With the int.MaxValue
            // page size there is one page and the skip is 0.
            _pageItems = all.Skip((_gridInfo.Page - 1) * pageSize).Take(pageSize).ToList();
        }

        private Column<TItem>? FindColumn(string? path)
        {
            return path == null ? null : _columns.FirstOrDefault(c => c.MemberPath == path);
        }

        /// <summary>
        /// Recibe los anchos de las columnas desde el módulo tras el arrastre.
        /// Solo guarda claves de columnas conocidas con ancho positivo; lo demás se descarta.
        /// </summary>
        [JSInvokable]
        public async Task ColumnWidthsFromJs(Dictionary<string, double> widths)
        {
            var known = _columns.Select(c => c.ColumnKey).ToHashSet(StringComparer.Ordinal);
            var incoming = new Dictionary<string, double>(_widths, StringComparer.Ordinal);

            // Starts from the current widths. Unknown keys and non-positive values are dropped,
            // and the rest are rounded to 2 decimals, so 120.456 becomes 120.46.
            foreach (var (key, value) in widths.Where(w => known.Contains(w.Key) && w.Value > 0))
                incoming[key] = Math.Round(value, 2);

            // Sin cambios no se notifica.
            if (incoming.Count == _widths.Count
                && incoming.All(w => _widths.TryGetValue(w.Key, out var current)
                    && Math.Abs(current - w.Value) < 0.5))
            {
                return;
            }

            _widths = incoming;

            // Clearing the snapshot makes the next parameter pass treat ColumnWidths as changed
            // and copy it again, even when the parent hands back the same reference.
            _lastWidthsParameter = null;
            await ColumnWidthsChanged.InvokeAsync(_widths);
        }

        /// <summary>
        /// Vuelve a los anchos por defecto.
        /// </summary>
        public async Task ResetColumnWidths()
        {
            _widths = new(StringComparer.Ordinal);

            if (_module != null)
            {
                try { await _module.InvokeVoidAsync("resetWidths", _gridRef); }
                catch (JSDisconnectedException) { }
            }

            StateHasChanged();

            await ColumnWidthsChanged.InvokeAsync(_widths);
        }

        /// <summary>
        /// Clic de fila reportado por el módulo (solo se cablea si hay RowsClickable).
        /// El índice es el de la fila renderizada y se comprueba contra la página actual.
        /// </summary>
        [JSInvokable]
        public async Task RowClickedFromJs(int index, bool doubleClick, bool toggleKey)
        {
            // Clicks come from the rendered DOM and can refer to a page that has since changed, so
            // out-of-range indexes are ignored.
            if (index < 0 || index >= _pageItems.Count) return;

            var item = _pageItems[index];

            // A double click never toggles selection or raises OnRowClick.
            if (doubleClick)
            {
                await OnRowDoubleClick.InvokeAsync(item);
                return;
            }

            if (Selectable && (SelectOnRowClick || (toggleKey && ShowCheckboxes)))
            {
                await OnCheckRow(item);
                StateHasChanged();
            }

            // With the toggle key held, the click only selects and OnRowClick is not raised.
            if (!toggleKey) await OnRowClick.InvokeAsync(item);
        }

        /// <summary>Quita toda la selección.</summary>
        public async Task ClearSelection()
        {
            _selectedKeys.Clear();
            _selectedItems.Clear();

            StateHasChanged();

            await OnSelected.InvokeAsync(new List<TItem>());
        }

        // --- Selección: el estado vive en el componente, indexado por la clave de fila ---

        private object GetRowKey(TItem item)
        {
            // Without a KeySelector, the item itself is the key. Null items without a key all
            // share one key.
            var key = KeySelector?.Invoke(item);

            return key ?? (object?)item ?? string.Empty;
        }

        private bool IsItemSelected(TItem item) => _selectedKeys.Contains(GetRowKey(item));

        private bool IsAllCurrentPageSelected() => _pageItems.Count > 0 && _pageItems.All(IsItemSelected);

        private bool IsSomeCurrentPageSelected() => _pageItems.Any(IsItemSelected) && !IsAllCurrentPageSelected();

        private async Task OnCheckAllRow(bool select)
        {
            if (!Selectable) return;

            foreach (var item in _pageItems)
                SetSelected(item, select);

            await NotifySelectionChanged();
        }

        private async Task OnCheckRow(TItem item)
        {
            if (!Selectable) return;

            var select = !IsItemSelected(item);

            // Only selecting clears the others. Deselecting the single selected row leaves nothing
            // selected.
            if (SingleSelection && select)
            {
                _selectedKeys.Clear();
                _selectedItems.Clear();
            }

            SetSelected(item, select);

            await NotifySelectionChanged();
        }

        private void SetSelected(TItem item, bool selected)
        {
            var key = GetRowKey(item);

            if (selected)
            {
                _selectedKeys.Add(key);
                _selectedItems[key] = item;
            }
            else
            {
                _selectedKeys.Remove(key);
                _selectedItems.Remove(key);
            }
        }

        /// <summary>
        /// Stored items for selected keys on this page are replaced with the current instances,
        /// since a re-read can return new objects with the same key. Keys selected on other pages
        /// are kept.
        /// </summary>
        private async Task NotifySelectionChanged()
        {
            foreach (var item in _pageItems)
            {
                var key = GetRowKey(item);
                if (_selectedKeys.Contains(key)) _selectedItems[key] = item;
            }

            await OnSelected.InvokeAsync(_selectedItems.Values.ToList());
        }

        /// <summary>
        /// Dispose: desengancha y libera el módulo y la referencia .NET.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (_module != null)
            {
                try
                {
                    // Detach runs before the module is disposed. The .NET reference is released
                    // last, so JS has nothing to call back into.
                    await _module.InvokeVoidAsync("detach", _gridRef);
                    await _module.DisposeAsync();
                }
                catch (JSDisconnectedException) { }
                catch (ObjectDisposedException) { }
            }

            _selfRef?.Dispose();
        }
    }
}
