/*
 * Keeps the newest-first list of toasts that the active host renders. When a host is registered,
 * Show queues the item and raises Changed. When no host is registered, Show hands the notification
 * to the JS-interop fallback instead. The style helpers only fill in a style, an icon and a
 * default duration.
 */
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.Extensions.DependencyInjection;

namespace Pelremex.Component.Basic.Toast;

internal sealed class PelremexToastService : IPelremexToast
{
    private readonly IServiceProvider _services;
    private readonly List<PelremexToastItem> _items = new();

    public PelremexToastService(IServiceProvider services) => _services = services;

    public IReadOnlyList<PelremexToastItem> Items => _items;

    internal event Action? Changed;

    /// <summary>
    /// The host sets this in OnInitialized and clears it on disposal; null means Show takes the JS
    /// fallback.
    /// </summary>
    internal object? ActiveHost { get; set; }

    public void Show(Notification notification)
    {
        ArgumentNullException.ThrowIfNull(notification);

        // Without a host, fall back to the JS-interop notification.
        if (ActiveHost is null)
        {
            var js = _services.GetService<PelremexJSInterop>();
            // Fire-and-forget; if PelremexJSInterop is not registered the notification is dropped.
            _ = js?.Notification(notification);
            return;
        }

        // Inserting at index 0 keeps the newest toast first in Items.
        _items.Insert(0, new PelremexToastItem(notification));
        Changed?.Invoke();
    }

    /// <summary>
    /// When icon is null, the icon is chosen from the style by DefaultIcon.
    /// </summary>
    public void Show(string message, PelremexStyle style = PelremexStyle.Basic, string? icon = null, int seconds = 5, bool outline = true)
        => Show(new Notification
        {
            Message = message,
            Type = style,
            Icon = icon ?? DefaultIcon(style),
            Time = seconds,
            Outline = outline
        });

    public void Success(string message, int seconds = 5) => Show(message, PelremexStyle.Success, "pelremex-ok-circled", seconds);

    public void Error(string message, int seconds = 8) => Show(message, PelremexStyle.Danger, "pelremex-cancel-circled", seconds);

    public void Warning(string message, int seconds = 6) => Show(message, PelremexStyle.Warning, "pelremex-attention", seconds);

    public void Info(string message, int seconds = 5) => Show(message, PelremexStyle.Info, "pelremex-info-circled", seconds);

    public void Clear()
    {
        _items.Clear();
        Changed?.Invoke();
    }

    internal void Remove(PelremexToastItem item)
    {
        // Changed is raised only when something was actually removed, so a repeated Close causes
        // no re-render.
        if (_items.Remove(item))
        {
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// Dark shares the Warning icon; Basic and any other unlisted style get the fallback.
    /// </summary>
    private static string DefaultIcon(PelremexStyle style) => style switch
    {
        PelremexStyle.Success => "pelremex-ok-circled",
        PelremexStyle.Danger => "pelremex-cancel-circled",
        PelremexStyle.Warning or PelremexStyle.Dark => "pelremex-attention",
        PelremexStyle.Info => "pelremex-info-circled",
        _ => "pelremex-warning"
    };
}
