/*
 * Renders a text input that opens a filterable list of options built from DataList, with keyboard
 * navigation and two-way value binding. BuildOptions turns each item into an Option holding its
 * label, raw HTML and a normalized search key, and Filter narrows that list as the user types.
 * Typing, leaving the field, keys and clicks all route selection through OnChangeValue, which sets
 * the value, hides the list and raises ValueChanged and OnChange only when the value differs.
 * After each render with the list showing, a lazily imported JS module is told to show or update
 * the list element against the input; HideOptionsAsync and DisposeAsync tell it to hide.
 * _showOptions drives rendering, while _dropdownOpen tracks whether the JS show call has run.
 */
using Pelremex.Component.Basic.Grid;
using Pelremex.Entities.Basic.Static.Extensions;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelremex.Component.Basic.Form
{
    public class PelremexComboBox<TItem> : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Built once per item so rendering and filtering never recompute labels: Text is the plain
        /// label shown in the list and written into the input, Html is the raw string rendered as
        /// markup when PropertyShowIsHtml is set, and SearchText is the key used by filtering and
        /// exact matching.
        /// </summary>
        private sealed class Option
        {
            public Option(
                TItem item,
                string text,
                string html,
                string searchText)
            {
                Item = item;
                Text = text;
                Html = html;
                SearchText = searchText;
            }

            public TItem Item { get; }
            public string Text { get; }
            public string Html { get; }
            public string SearchText { get; }
        }

        private static readonly string ModulePath =
        PelremexModule.Path("./_content/Pelremex.Component.Basic/Form/PelremexComboBox.razor.js");
        private const double DropdownOffset = 10;
        private const string CssScope = "b-q53ietgrra";
        /// <summary>
        /// Unique per instance so the listbox id and each option id, built as listId-index, don't
        /// collide when several combo boxes share a page; aria-controls and aria-activedescendant
        /// point at these ids.
        /// </summary>
        private readonly string _listId =
        $"aui-cb-{Guid.NewGuid():N}";
        private List<Option> _options = [];
        private List<Option> _filtered = [];
        /// <summary>
        /// These three hold the inputs of the last BuildOptions run; OnParametersSetAsync compares
        /// against them so options are rebuilt only when the list reference, PropertyShow or
        /// Display changes, not on every parent render.
        /// </summary>
        private IEnumerable<TItem>? _lastDataList;
        private string? _lastPropertyShow;
        private Func<TItem, string>? _lastDisplay;
        /// <summary>
        /// Index into _filtered of the highlighted option, or -1 when none; BuildOptions and Filter
        /// reset it.
        /// </summary>
        private int _activeIndex = -1;
        /// <summary>
        /// _showOptions decides whether the list is rendered; _dropdownOpen records that the JS
        /// show call has run, so OnAfterRenderAsync calls show once per opening and update after
        /// that.
        /// </summary>
        private bool _showOptions;
        private bool _dropdownOpen;
        private bool _initialized;
        private TItem? _value;
        /// <summary>
        /// Parameter values last applied, so a parent re-sending the same Value or InitialValue
        /// does not re-apply it.
        /// </summary>
        private TItem? _lastValueParameter;
        private TItem? _lastInitialValue;
        /// <summary>
        /// Either the text the user typed or the selected option's Text.
        /// </summary>
        private string? _inputValue;
        private IJSObjectReference? _module;
        private ElementReference _inputRef;
        private ElementReference _optionsRef;

        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private PelremexJSInterop jsI { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public bool Filtrable { get; set; } = true;
        [Parameter] public string NoSearchResultText { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public TItem? Value { get; set; }
        [Parameter] public EventCallback<TItem?> ValueChanged { get; set; }
        [Parameter] public TItem? InitialValue { get; set; }
        [Parameter] public Func<TItem, string>? Display { get; set; }
        [Parameter] public string PropertyShow { get; set; }
        [Parameter] public bool PropertyShowIsHtml { get; set; }
        [Parameter] public bool HasContentInput { get; set; }
        [Parameter] public bool ShowOpenIcon { get; set; }
        [Parameter] public IEnumerable<TItem>? DataList { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs> OnChange { get; set; }

        [CascadingParameter(Name = "OutlineMode")]
        public bool OutlineMode { get; set; }

        /// <summary>
        /// Matches the ids given in the option loop, so aria-activedescendant names the highlighted
        /// element.
        /// </summary>
        private string? ActiveOptionId
            => _activeIndex < 0 ? null : GetOptionId(_activeIndex);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Kept as a fragment so the same input markup can go either inside
            // PelremexContentInput or straight into the wrapper div.
            RenderFragment inputTemplate = input =>
            {
                input.OpenElement(0, "input");
                input.AddAttribute(1, "type", "text");
                input.AddAttribute(2, "id", Id);
                input.AddAttribute(3, "placeholder", Placeholder);
                input.AddAttribute(4, "autocomplete", "off");
                input.AddAttribute(5, "role", "combobox");
                input.AddAttribute(6, "aria-autocomplete", "list");
                input.AddAttribute(7, "aria-controls", _listId);
                input.AddAttribute(8, "aria-expanded", _showOptions ? "true" : "false");
                input.AddAttribute(9, "aria-activedescendant", _showOptions ? ActiveOptionId : null);
                // When Filtrable is false the input can't be typed in, so the list opens only by
                // click, focus or arrow keys.
                input.AddAttribute(10, "readonly", !Filtrable);
                input.AddAttribute(11, "value", _inputValue);
                input.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
                input.AddAttribute(13, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusOut));
                input.AddAttribute(14, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
                // Click and focus both open the list; ShowDataList returns early when already
                // open, so both firing together don't reset the highlight.
                input.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowDataList));
                input.AddAttribute(16, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, ShowDataList));
                input.AddAttribute(17, CssScope);
                input.AddElementReferenceCapture(18, reference => _inputRef = reference);
                input.CloseElement();
            };

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "cont-pelremex-combo-box " + Class);
            builder.AddAttribute(21, CssScope);

            if (HasContentInput)
            {
                builder.OpenComponent<PelremexContentInput>(22);
                builder.AddComponentParameter(23, "Icon", ShowOpenIcon ? "pelremex-down-dir" : null);
                builder.AddComponentParameter(24, "OnClickIcon", EventCallback.Factory.Create(this, FocusInput));
                builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, inputTemplate)));
                builder.CloseComponent();
            }
            else
            {
                builder.AddContent(27, inputTemplate);
            }

            if (_showOptions)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class",
                    "cont-option-pelremex-combo-box "
                    + (HasContentInput ? "with-content-input" : null)
                    + " "
                    + (!OutlineMode ? "aui-cb-dark-mode" : null));
                builder.AddAttribute(30, "id", _listId);
                // A manual popover is not closed by the browser on outside clicks; showing and
                // hiding are left to the JS module calls.
                builder.AddAttribute(31, "popover", "manual");
                builder.AddAttribute(32, "role", "listbox");
                // Preventing the default on mousedown keeps focus in the input while an option is
                // clicked, so onfocusout doesn't run and clear the value before the option's
                // onclick selects it.
                builder.AddEventPreventDefaultAttribute(33, "onmousedown", true);
                builder.AddAttribute(34, CssScope);
                builder.AddElementReferenceCapture(35, reference => _optionsRef = reference);

                if (_filtered.Count > 0)
                {
                    for (var index = 0; index < _filtered.Count; index++)
                    {
                        var option = _filtered[index];
                        var isActive = index == _activeIndex;

                        builder.OpenElement(36, "div");
                        builder.AddAttribute(37, "class", "row-data-list " + (isActive ? "active" : null));
                        builder.AddAttribute(38, "id", GetOptionId(index));
                        builder.AddAttribute(39, "role", "option");
                        builder.AddAttribute(40, "aria-selected", isActive ? "true" : "false");
                        builder.AddAttribute(41, "onclick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangeValue(option.Item)));
                        builder.AddAttribute(42, CssScope);
                        // Keyed on the Option instance so the diff reuses option elements while
                        // filtering; BuildOptions creates new instances, so a rebuild replaces all
                        // of them.
                        builder.SetKey(option);

                        // Html is emitted unescaped only in HTML mode; otherwise the plain Text is
                        // rendered as escaped text.
                        if (PropertyShowIsHtml)
                            builder.AddContent(43, (MarkupString)option.Html);
                        else
                            builder.AddContent(44, option.Text);

                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.OpenComponent<NotData>(45);
                    // Also shown when DataList is empty, since _filtered is then empty too.
                    builder.AddComponentParameter(46, "Text", NoSearchResultText ?? PelremexText.NoResults);
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            // DataList is compared by reference, so only a new list instance triggers a rebuild
            // here; ChangeDataList replaces the list from code.
            if (!ReferenceEquals(_lastDataList, DataList)
                || _lastPropertyShow != PropertyShow
                || _lastDisplay != Display)
            {
                _lastDataList = DataList;
                _lastPropertyShow = PropertyShow;
                _lastDisplay = Display;
                BuildOptions();
            }

            // On the first call Value takes precedence over InitialValue, both are recorded, and
            // the value is set without raising ValueChanged or OnChange.
            if (!_initialized)
            {
                _initialized = true;
                _lastValueParameter = Value;
                _lastInitialValue = InitialValue;
                var initial = Value ?? InitialValue;
                if (initial is not null)
                    SetValue(initial);
            }
            else if (ValueChanged.HasDelegate
                 && !Equals(Value, _lastValueParameter))
            {
                _lastValueParameter = Value;
                SetValue(Value);
            }
            else if (InitialValue is not null
                 && !InitialValue.Equals(_lastInitialValue))
            {
                // A new InitialValue is applied once; the user's later choice is kept.
                _lastInitialValue = InitialValue;
                // Unbound use selects the new value through OnChangeValue so OnChange fires; with
                // ValueChanged bound, the new InitialValue is only recorded.
                if (!ValueChanged.HasDelegate)
                {
                    await OnChangeValue(InitialValue);
                }
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The JS module is imported on the first render that shows the list, not on the
            // component's first render.
            if (!_showOptions)
                return;

            _module ??= await js.InvokeAsync<IJSObjectReference>(
                    "import",
                    ModulePath);

            // The first render after opening calls show; later renders while still open, such as
            // after filtering, call update with the same arguments.
            if (!_dropdownOpen)
            {
                await _module.InvokeVoidAsync(
                    "show",
                    _optionsRef,
                    _inputRef,
                    DropdownOffset);

                _dropdownOpen = true;
            }
            else
            {
                await _module.InvokeVoidAsync(
                    "update",
                    _optionsRef,
                    _inputRef,
                    DropdownOffset);
            }
        }

        private void BuildOptions()
        {
            // Display takes priority; otherwise PropertyShow is resolved once to an accessor, and
            // when that is null each item's ToString supplies the label.
            var member = Display is null
                ? GridAccessor<TItem>.Get(PropertyShow)
                : null;

            _options = (DataList ?? Enumerable.Empty<TItem>())
                .Select(item =>
                {
                    string raw;
                    if (Display is not null)
                    {
                        raw = Display(item);
                    }
                    else if (member is null)
                    {
                        raw = item?.ToString();
                    }
                    else
                    {
                        raw = member.Get(item)?.ToString();
                    }

                    // Null items or null member values become empty text, so stripping and key
                    // building always get a string.
                    raw ??= string.Empty;
                    // In HTML mode the tags are stripped for the label and search key, while the
                    // raw string is kept for rendering.
                    var text = PropertyShowIsHtml
                        ? raw.RemoveHtmlTags()
                        : raw;
                    return new Option(item, text, raw, text.ToSearchKey());
                })
                .ToList();

            // Unfiltered state: _filtered is the same list instance as _options.
            _filtered = _options;
            _activeIndex = -1;
        }

        /// <summary>
        /// Uses Equals, so matching follows TItem's equality, and the first matching option is
        /// returned.
        /// </summary>
        private Option? FindOption(TItem? item)
            => item is null
                ? null
                : _options.Find(o => Equals(o.Item, item));

        private string? GetOptionId(int index)
            => $"{_listId}-{index}";

        /// <summary>
        /// Typed text and option keys both pass through ToSearchKey and are compared ordinally with
        /// Contains, so a match anywhere in the key counts; when not Filtrable or the text is blank
        /// all options show. The first result is highlighted, or none when nothing matches.
        /// </summary>
        private void Filter(string? text)
        {
            if (!Filtrable || string.IsNullOrWhiteSpace(text))
            {
                _filtered = _options;
            }
            else
            {
                var criteria = text.ToSearchKey();
                _filtered = [.. _options
                    .Where(o => o.SearchText.Contains(
                        criteria,
                        StringComparison.Ordinal))];
            }

            _activeIndex = _filtered.Count > 0 ? 0 : -1;
        }

        private async Task OnInput(ChangeEventArgs e)
        {
            _inputValue = e.Value?.ToString();
            Filter(_inputValue);
            _showOptions = true;

            // A choice is made while typing only when the whole typed key equals an option's key;
            // a partial match just filters. The first equal option in _filtered wins, and
            // notification happens with the list still open.
            var criteria = (_inputValue ?? string.Empty).ToSearchKey();
            var exact = _filtered.Find(o => o.SearchText == criteria);
            if (exact is not null && !Equals(exact.Item, _value))
            {
                _value = exact.Item;
                await NotifyChange();
            }
        }

        private async Task FocusInput()
            => await _inputRef.FocusAsync();

        private async Task OnFocusOut()
        {
            // On leaving the field, the selection is kept only if the input still shows that
            // option's search key, as OnInput matched it, and the input then shows its Text.
            // Anything else, such as partial or edited text, clears the value to default, which
            // also empties the input.
            var selected = FindOption(_value);
            if (selected is not null
                && selected.SearchText == (_inputValue ?? string.Empty).ToSearchKey())
            {
                _inputValue = selected.Text;
                await HideOptionsAsync();
                return;
            }
            // Passing default clears the selection; OnChangeValue notifies only if a value was
            // selected before.
            await OnChangeValue(default);
        }

        /// <summary>
        /// Opening drops any filter and highlights the selected option, or the first one when
        /// nothing is selected; for example, a value matching the third option gives _activeIndex
        /// 2.
        /// </summary>
        private void ShowDataList()
        {
            if (_showOptions)
                return;

            _filtered = _options;
            _showOptions = true;
            var selected = FindOption(_value);
            _activeIndex = selected is not null
                ? _filtered.IndexOf(selected)
                : _filtered.Count > 0 ? 0 : -1;
        }

        /// <summary>
        /// Arrow keys open a closed list without moving the highlight and move it once open; Enter
        /// picks the highlighted option only when the index is in range; Escape hides the list and
        /// keeps the value.
        /// </summary>
        private async Task OnKeyDown(KeyboardEventArgs args)
        {
            switch (args.Key)
            {
                case "ArrowDown":
                case "ArrowUp":
                    if (!_showOptions)
                    {
                        ShowDataList();
                        break;
                    }

                    MoveActive(args.Key == "ArrowDown" ? 1 : -1);
                    break;

                case "Enter":
                    if (_showOptions
                        && _activeIndex >= 0
                        && _activeIndex < _filtered.Count)
                    {
                        await OnChangeValue(_filtered[_activeIndex].Item);
                    }
                    break;

                case "Escape":
                    await HideOptionsAsync();
                    break;
            }
        }

        private void MoveActive(int direction)
        {
            if (_filtered.Count == 0)
                return;

            // Wraps around, and adding Count first keeps the operand non-negative. With 3 options:
            // from 0 going up gives (0 - 1 + 3) % 3 = 2, from -1 going down gives (-1 + 1 + 3) % 3
            // = 0, from 2 going down gives 0.
            _activeIndex = (_activeIndex + direction + _filtered.Count)
                % _filtered.Count;
        }

        /// <summary>
        /// Called from parent code rather than a UI event, so no render follows on its own and
        /// StateHasChanged is needed.
        /// </summary>
        public async Task ChangeValue(TItem? item)
        {
            await OnChangeValue(item);
            StateHasChanged();
        }

        /// <summary>
        /// Setting _lastDataList as well keeps OnParametersSetAsync from rebuilding again unless
        /// the parent passes a different reference. A given value is selected only if it is in the
        /// new list; otherwise a current value absent from the new list is cleared.
        /// </summary>
        public async Task ChangeDataList(
            List<TItem> newDataList,
            TItem? newSelectedValue = default)
        {
            DataList = newDataList;
            _lastDataList = newDataList;
            BuildOptions();

            if (newSelectedValue is not null
                && FindOption(newSelectedValue) is not null)
            {
                await OnChangeValue(newSelectedValue);
            }
            else if (_value is not null && FindOption(_value) is null)
            {
                await OnChangeValue(default);
            }

            StateHasChanged();
        }

        /// <summary>
        /// The input shows the option's Text, or becomes null, and so empty, when the item is null
        /// or not in the list.
        /// </summary>
        private void SetValue(TItem? item)
        {
            _value = item;
            _inputValue = FindOption(item)?.Text;
        }

        private async Task OnChangeValue(TItem? item)
        {
            // Compared before assigning so notification fires only on a real change, while the
            // list is hidden either way.
            var changed = !Equals(item, _value);
            SetValue(item);
            await HideOptionsAsync();
            if (changed)
                await NotifyChange();
        }

        private async Task NotifyChange()
        {
            // Recorded before ValueChanged runs, so when the parent passes the same value back as
            // Value, OnParametersSetAsync sees no change and doesn't re-apply it.
            _lastValueParameter = _value;
            await ValueChanged.InvokeAsync(_value);
            await OnChange.InvokeAsync(new ChangeEventArgs
            {
                Value = _value
            });
        }

        private async Task HideOptionsAsync()
        {
            // The JS hide call runs only if show ran; both flags are reset either way.
            if (_dropdownOpen && _module is not null)
                await _module.InvokeVoidAsync("hide", _optionsRef);

            _dropdownOpen = false;
            _showOptions = false;
        }

        public async ValueTask DisposeAsync()
        {
            // Nothing to release when the module was never imported; JSDisconnectedException is
            // ignored because the JS side may already be gone at disposal.
            if (_module is null)
                return;

            try
            {
                if (_dropdownOpen)
                    await _module.InvokeVoidAsync("hide", _optionsRef);

                await _module.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
            }
        }
    }
}
