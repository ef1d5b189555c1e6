/*
 * Renders a dropdown: a trigger button, shown inside a tooltip when it has no text, and a manual
 * popover menu div linked to it by a generated id. Opening sets _open and _pendingShow and
 * re-renders so the menu content and element references exist. OnAfterRenderAsync then loads the
 * JS module and calls its open function with both elements, the alignment and a .NET reference.
 * Closing runs through CloseAsync, which calls the module's close, or through ClosedByUser, which
 * the module calls back. Both close paths raise OnToggle(false), and the component cascades itself
 * to its descendants.
 */
using System;
using System.Threading.Tasks;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Dropdown
{
    public class PelremexDropdown : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// The id is the 9-character prefix plus the first 8 hex digits of a GUID, 17 characters in
        /// all; the menu uses it as its id and the trigger references it in aria-controls.
        /// </summary>
        private readonly string _menuId = $"aui-menu-{Guid.NewGuid():N}"[..17];
        private ElementReference _trigger;
        private ElementReference _menu;
        private IJSObjectReference _module;
        private DotNetObjectReference<PelremexDropdown> _self;
        /// <summary>
        /// Drives whether ChildContent renders, the trigger's aria-expanded value and its is-open
        /// class.
        /// </summary>
        private bool _open;
        /// <summary>
        /// Set by OpenAsync and consumed by the next OnAfterRenderAsync, so the JS open call runs
        /// once, after the menu element has been rendered.
        /// </summary>
        private bool _pendingShow;
        /// <summary>Which edge of the trigger the menu aligns to.</summary>
        [Parameter] public PelremexDropdownAlign Align { get; set; } = PelremexDropdownAlign.End;
        /// <summary>Draws a chevron next to the trigger text (ignored for icon-only).</summary>
        [Parameter] public bool ShowChevron { get; set; } = true;
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // IsFixed means descendants receive this instance once and are not re-notified when it
            // re-renders.
            __builder.OpenComponent<CascadingValue<PelremexDropdown>>(0);
            __builder.AddComponentParameter(1, "Value", this);
            __builder.AddComponentParameter(2, "IsFixed", true);
            __builder.AddComponentParameter(3, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(4, "div");
                __builder2.AddAttribute(5, "class", "aui-dropdown " + Class);
                __builder2.AddAttribute(6, "b-bdewptzbpw");
                // Icon-only triggers are wrapped in a tooltip whose text is AriaLabel or the
                // default "more actions" text.
                if (IsIconOnly)
                {
                    __builder2.OpenComponent<Pelremex.Component.Basic.Tooltip.PelremexTooltip>(7);
                    __builder2.AddComponentParameter(8, "Text", AriaLabel ?? PelremexText.MoreActions);
                    __builder2.AddComponentParameter(9, "Class", "aui-dropdown__tip");
                    __builder2.AddComponentParameter(10, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.AddContent(11, Trigger);
                    }));
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.AddContent(12, Trigger);
                }
                __builder2.OpenElement(13, "div");
                __builder2.AddAttribute(14, "class", "aui-dropdown__menu");
                __builder2.AddAttribute(15, "id", _menuId);
                __builder2.AddAttribute(16, "role", "menu");
                // A manual popover is not dismissed by the browser on outside clicks or Escape, so
                // showing and hiding go through the JS module.
                __builder2.AddAttribute(17, "popover", "manual");
                __builder2.AddAttribute(18, "aria-label", AriaLabel ?? Text);
                __builder2.AddAttribute(19, "b-bdewptzbpw");
                __builder2.AddElementReferenceCapture(20, (__value) => { _menu = __value; });
                // Menu items exist only while open, so they are created again on each open and
                // removed on close.
                if (_open)
                {
                    __builder2.AddContent(21, ChildContent);
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
        private RenderFragment Trigger => (__builder2) =>
        {
            __builder2.OpenElement(22, "button");
            __builder2.AddAttribute(23, "type", "button");
            // Null parts of the concatenation become empty strings, so a closed text trigger gets
            // only spaces where the modifier classes would go.
            __builder2.AddAttribute(24, "class", "aui-dropdown__trigger " + (IsIconOnly ? "is-icon" : null) + " " + (_open ? "is-open" : null) + " " + ButtonClass);
            __builder2.AddAttribute(25, "aria-haspopup", "menu");
            __builder2.AddAttribute(26, "aria-expanded", _open ? "true" : "false");
            __builder2.AddAttribute(27, "aria-controls", _menuId);
            // Icon-only triggers always get a label; text triggers get one only when AriaLabel is
            // set.
            __builder2.AddAttribute(28, "aria-label", IsIconOnly ? AriaLabel ?? PelremexText.MoreActions
                                        : AriaLabel);
            __builder2.AddAttribute(29, "disabled", Disabled);
            __builder2.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            __builder2.AddAttribute(31, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnTriggerKeyDown));
            __builder2.AddAttribute(32, "b-bdewptzbpw");
            __builder2.AddElementReferenceCapture(33, (__value) => { _trigger = __value; });
            if (!string.IsNullOrEmpty(TriggerIcon))
            {
                __builder2.OpenElement(34, "i");
                __builder2.AddAttribute(35, "class", TriggerIcon);
                __builder2.AddAttribute(36, "aria-hidden", "true");
                __builder2.AddAttribute(37, "b-bdewptzbpw");
                __builder2.CloseElement();
            }
            if (!string.IsNullOrEmpty(Text))
            {
                __builder2.OpenElement(38, "span");
                __builder2.AddAttribute(39, "b-bdewptzbpw");
                __builder2.AddContent(40, Text);
                __builder2.CloseElement();
                if (ShowChevron)
                {
                    __builder2.AddMarkupContent(41, "<i class=\"pelremex-angle-down aui-dropdown__chevron\" aria-hidden=\"true\" b-bdewptzbpw></i>");
                }
            }
            __builder2.CloseElement();
        };
        /// <summary>Menu content, rendered while the menu is open.</summary>
        [Parameter] public RenderFragment ChildContent { get; set; }
        /// <summary>Trigger label. Omit for an icon-only trigger.</summary>
        [Parameter] public string Text { get; set; }
        /// <summary>Trigger icon (CSS class).</summary>
        [Parameter] public string Icon { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public string AriaLabel { get; set; }
        [Parameter] public string Class { get; set; }
        /// <summary>Extra classes on the trigger button.</summary>
        [Parameter] public string ButtonClass { get; set; }
        /// <summary>Fires with true/false when the menu opens or closes.</summary>
        [Parameter] public EventCallback<bool> OnToggle { get; set; }
        public bool IsOpen => _open;
        private bool IsIconOnly => string.IsNullOrEmpty(Text);
        /// <summary>
        /// An explicit Icon always wins; icon-only triggers fall back to an ellipsis icon, and text
        /// triggers fall back to none.
        /// </summary>
        private string TriggerIcon => Icon ?? (IsIconOnly ? "pelremex-ellipsis-vert" : null);
        /// <summary>Opens the menu.</summary>
        public async Task OpenAsync()
        {
            // Ignores repeat opens and disabled triggers, so the JS open call and OnToggle(true)
            // do not run twice.
            if (_open || Disabled)
                return;
            _open = true;
            _pendingShow = true;
            // Only renders here; the JS open call happens after this render completes, in
            // OnAfterRenderAsync.
            StateHasChanged();
            await OnToggle.InvokeAsync(true);
        }
        /// <summary>Closes the menu, optionally returning focus to the trigger.</summary>
        public async Task CloseAsync(bool focusTrigger = false)
        {
            if (!_open)
                return;
            _open = false;
            // Skips JS when the module was never loaded; a disconnected circuit is ignored so
            // local state still closes.
            if (_module != null)
            {
                try
                {
                    // Passes the trigger element only when focus should return to it, otherwise
                    // null.
                    await _module.InvokeVoidAsync("close", _menu, focusTrigger ? (object)_trigger : null);
                }
                catch (JSDisconnectedException)
                {
                }
            }
            StateHasChanged();
            await OnToggle.InvokeAsync(false);
        }
        /// <summary>
        /// Called from the JS module through the reference passed to open; it only updates state
        /// and raises OnToggle, without calling the module's close.
        /// </summary>
        [JSInvokable("ClosedByUser")]
        public async Task ClosedByUser()
        {
            if (!_open)
                return;
            _open = false;
            StateHasChanged();
            await OnToggle.InvokeAsync(false);
        }
        private Task ToggleAsync()
        {
            return _open ? CloseAsync() : OpenAsync();
        }
        private async Task OnTriggerKeyDown(KeyboardEventArgs e)
        {
            // ArrowDown only opens the menu; other keys and an already open menu are ignored.
            if (e.Key == "ArrowDown" && !_open)
                await OpenAsync();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!_pendingShow)
                return;
            // Cleared before any await, so a render that happens during the awaits does not call
            // open again.
            _pendingShow = false;
            try
            {
                // The module and the .NET reference are created on the first open and reused for
                // later ones.
                _module ??= await js.InvokeAsync<IJSObjectReference>("import", ModulePath);
                _self ??= DotNetObjectReference.Create(this);
                // The boolean is true for End alignment and false for Start.
                await _module.InvokeVoidAsync("open", _trigger, _menu, Align == PelremexDropdownAlign.End, _self);
            }
            catch (JSDisconnectedException)
            {
            }
        }
        /// <summary>
        /// Closes the menu through JS and releases the module if it was loaded; the .NET reference
        /// is disposed even when the circuit has disconnected.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                if (_module != null)
                {
                    await _module.InvokeVoidAsync("close", _menu, null);
                    await _module.DisposeAsync();
                }
            }
            catch (JSDisconnectedException)
            {
            }
            _self?.Dispose();
        }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private PelremexJSInterop jsI { get; set; }
        /// <summary>
        /// Resolved once for the type and used by every instance's import.
        /// </summary>
        private static readonly string ModulePath = PelremexModule.Path("./_content/Pelremex.Component.Basic/Dropdown/PelremexDropdown.razor.js");
    }

    /// <summary>
    /// Only End is checked explicitly; any other value sends false to the JS open call.
    /// </summary>
    public enum PelremexDropdownAlign
    {
        Start,
        End
    }
}
