using Pelremex.Entities.Basic.UI;

namespace Pelremex.Component.Basic.Toast;

/// <summary>
/// A notification waiting to be rendered by an <see cref="PelremexToastHost"/>.
/// </summary>
public sealed class PelremexToastItem
{
    /// <summary>
    /// Used as the render key and as the key of the host's timer state.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    internal PelremexToastItem(Notification notification) => Notification = notification;

    public Notification Notification { get; }

    /// <summary>Auto-dismiss seconds (0 = sticky).</summary>
    public int Seconds => Notification.Time;

    /// <summary>
    /// Danger and Warning toasts render with role "alert"; others use "status".
    /// </summary>
    public bool IsAlert => Notification.Type is PelremexStyle.Danger or PelremexStyle.Warning;
}
