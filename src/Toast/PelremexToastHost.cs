/*
 * Shows the notifications queued in the shared toast service. Only one host instance takes the
 * service's ActiveHost slot and subscribes to Changed; any other instance stays inert. Each item
 * gets a ToastState the first time it is rendered, and that state starts a cancellable delay that
 * closes the toast. Hovering pauses the delay and keeps the remaining time, and leaving starts it
 * again with that remainder. After a render in which the item count changed, a lazily imported JS
 * module is told whether the host has items and whether one was added.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Toast;

public partial class PelremexToastHost : ComponentBase, IAsyncDisposable
{
    [Inject] private IServiceProvider Services { get; set; }
    [Inject] private NavigationManager navigationManager { get; set; }
    [Inject] private PelremexJSInterop jsI { get; set; }
    [Inject] private IJSRuntime js { get; set; }

    private PelremexToastService _service;
    private readonly Dictionary<Guid, ToastState> _states = new();
    private bool _isActiveHost;
    private ElementReference _hostRef;
    private IJSObjectReference _module;
    private int _renderedCount;
    private int _lastCount;

    private static readonly string ModulePath = PelremexModule.Path("./_content/Pelremex.Component.Basic/Toast/PelremexToastHost.razor.js");

    private sealed class ToastState
    {
        public double RemainingMs;
        public CancellationTokenSource? Timer;
        public bool Paused;
        public readonly Stopwatch Running = new();
    }

    protected override void OnInitialized()
    {
        // Only the concrete service exposes Changed and ActiveHost; any other IPelremexToast
        // implementation leaves this host rendering nothing.
        _service = Services.GetService<IPelremexToast>() as PelremexToastService;
        if (_service is null || _service.ActiveHost is not null)
        {
            return;
        }

        _service.ActiveHost = this;
        _isActiveHost = true;
        _service.Changed += OnChanged;
    }

    /// <summary>
    /// Changed is raised by whatever code calls the service, so InvokeAsync moves the re-render
    /// onto the component's dispatcher.
    /// </summary>
    private void OnChanged() => InvokeAsync(StateHasChanged);

    private ToastState GetState(PelremexToastItem item)
    {
        if (!_states.TryGetValue(item.Id, out var state))
        {
            // For Seconds = 5 this gives 5100 ms, which is 100 ms longer than the CSS animation
            // length set during render.
            state = new ToastState { RemainingMs = item.Seconds * 1000 + 100 };
            _states[item.Id] = state;
            // The countdown starts the first time the item is rendered, not when Show was called.
            StartTimer(item, state);
        }

        return state;
    }

    private void StartTimer(PelremexToastItem item, ToastState state)
    {
        if (item.Seconds <= 0)
        {
            return; // sticky — no auto dismiss
        }

        state.Timer = new CancellationTokenSource();
        state.Running.Restart();
        var token = state.Timer.Token;

        // Math.Max clamps a negative remainder to zero, because Task.Delay throws on negative
        // spans other than -1 ms.
        _ = Task.Delay(TimeSpan.FromMilliseconds(Math.Max(state.RemainingMs, 0)), token).ContinueWith(t =>
        {
            // A delay cancelled by Pause, Close or DisposeAsync does not close the toast. A
            // completed delay goes back through InvokeAsync, because the continuation runs on the
            // thread pool.
            if (!t.IsCanceled)
            {
                InvokeAsync(() => Close(item));
            }
        }, TaskScheduler.Default);
    }

    private void Pause(PelremexToastItem item)
    {
        // The Paused check stops a repeated mouseenter from subtracting the elapsed time twice.
        if (item.Seconds <= 0 || !_states.TryGetValue(item.Id, out var state) || state.Paused)
        {
            return;
        }

        state.Timer?.Cancel();
        // Running was restarted when the timer last started, so Elapsed covers only this run.
        // Example: 5100 ms remaining and a hover after 2000 ms leaves 3100 ms.
        state.RemainingMs -= state.Running.Elapsed.TotalMilliseconds;
        state.Paused = true;
    }

    private void Resume(PelremexToastItem item)
    {
        if (!_states.TryGetValue(item.Id, out var state) || !state.Paused)
        {
            return;
        }

        state.Paused = false;
        StartTimer(item, state);
    }

    private void Close(PelremexToastItem item)
    {
        // Close can arrive from both the timer and the button. A second call finds no state, and
        // the service's Remove then does nothing.
        if (_states.Remove(item.Id, out var state))
        {
            state.Timer?.Cancel();
        }

        _service?.Remove(item);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Only the elected host drives the popover; other hosts stay passive.
        if (_service is null || !_isActiveHost)
        {
            return;
        }

        var count = _service.Items.Count;
        // The JS sync runs only when the item count changes, not on every render.
        if (count == _renderedCount && count == _lastCount)
        {
            return;
        }

        // Going from 1 to 2 items gives added = true; going from 2 to 1 gives false.
        var added = count > _lastCount;
        _lastCount = count;
        _renderedCount = count;

        try
        {
            // The module is imported once and reused on later syncs.
            _module ??= await js.InvokeAsync<IJSObjectReference>("import", ModulePath);
            await _module.InvokeVoidAsync("sync", _hostRef, count > 0, added);
        }
        catch (JSDisconnectedException)
        {
            // Circuit gone — nothing left to sync.
        }
    }

    public async ValueTask DisposeAsync()
    {
        if (_service is not null && _isActiveHost)
        {
            _service.Changed -= OnChanged;
            // Release the slot so a later host can take over.
            _service.ActiveHost = null;
        }

        // Cancelling the pending delays keeps them from calling Close on a disposed host.
        foreach (var state in _states.Values)
        {
            state.Timer?.Cancel();
        }

        try
        {
            if (_module is not null)
            {
                await _module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
            // Circuit already disconnected — the module was already swept.
        }
    }
}
