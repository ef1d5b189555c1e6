// Notification factory of Pelremex.Entities.Basic, the maker's entity package that this library uses
// and that is not published with it.
using Pelremex.Entities.Basic.UI;

namespace Pelremex.Entities.Basic.Static.Notification;

public static class PelremexNotification
{
    /// <summary>An error (Danger) notification.</summary>
    public static UI.Notification NotificationError(string message, string icon, bool showLoad, int time, bool outline = true)
        => new()
        {
            Message = message,
            Type = PelremexStyle.Danger,
            Icon = icon,
            ShowLoad = showLoad,
            Time = time,
            Outline = outline
        };
}
