using System.Threading.Tasks;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Tooltip
{
    public partial class PelremexTooltip : ComponentBase, IAsyncDisposable
    {
        /// <summary>The element the tooltip is attached to.</summary>
        [Parameter] public RenderFragment ChildContent { get; set; } = default!;

        /// <summary>Plain-text tooltip.</summary>
        [Parameter] public string? Text { get; set; }

        /// <summary>Rich tooltip content; takes precedence over <see cref="Text"/>.</summary>
        [Parameter] public RenderFragment? Content { get; set; }

        [Parameter] public PelremexTooltipPlacement Placement { get; set; }

        /// <summary>Open delay in milliseconds.</summary>
        [Parameter] public int Delay { get; set; } = 300;

        [Parameter] public string? Class { get; set; }

        [Inject] private IJSRuntime js { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private PelremexJSInterop jsI { get; set; }

        private static readonly string ModulePath = PelremexModule.Path("./_content/Pelremex.Component.Basic/Tooltip/PelremexTooltip.razor.js");

        // Unique per-instance DOM id for the bubble.
        private readonly string _id = $"aui-tip-{System.Guid.NewGuid():N}".Substring(0, 16);

        private ElementReference _wrapper;
        private ElementReference _bubble;

        private IJSObjectReference _module;
        private IJSObjectReference _handle;
        private bool _disposed;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender) return;

            try
            {
                _module = await js.InvokeAsync<IJSObjectReference>("import", ModulePath);
                // The user may have navigated away while the module was loading; DisposeAsync
                // found no module then, so it runs again to release it.
                if (_disposed) { await DisposeAsync(); return; }

                // The script receives both elements and returns a handle that must be told to
                // dispose before it is released.
                _handle = await _module.InvokeAsync<IJSObjectReference>("init", _wrapper, _bubble);
                // A disposal during init found no handle, so it runs again to release it.
                if (_disposed) await DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // Circuit is gone (page navigated/closed) — nothing left to wire up.
            }
        }

        public async ValueTask DisposeAsync()
        {
            // Set before any await so a first-render that is still importing stops before calling
            // init.
            _disposed = true;
            try
            {
                if (_handle is not null)
                {
                    // Script-side cleanup runs before the reference itself is released.
                    await _handle.InvokeVoidAsync("dispose");
                    await _handle.DisposeAsync();
                }
                // The module may exist without a handle when disposal interrupted initialization.
                if (_module is not null)
                {
                    await _module.DisposeAsync();
                }
            }
            catch (JSDisconnectedException)
            {
                // Circuit already disconnected — the JS objects were already swept.
            }
        }
    }
}
