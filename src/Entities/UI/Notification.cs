// Notification entity of Pelremex.Entities.Basic, the maker's entity package that this library uses
// and that is not published with it.
namespace Pelremex.Entities.Basic.UI;

/// <summary>A toast or page notification.</summary>
public class Notification
{
    public string Message { get; set; }
    public PelremexStyle Type { get; set; }
    public string? Icon { get; set; }
    /// <summary>Seconds before it closes by itself; 0 keeps it until it is closed.</summary>
    public int Time { get; set; } = 5;
    public bool Outline { get; set; } = true;
    public bool AllowHtml { get; set; }
    /// <summary>Shows the bar of the time left.</summary>
    public bool ShowLoad { get; set; } = true;

    /// <summary>
    /// The CSS classes of the notification, from its Type and Outline; for example Danger with
    /// Outline gives "pelremex-notification-danger pelremex-notification-outline".
    /// </summary>
    public string Style => "pelremex-notification-" + Type.ToString().ToLowerInvariant()
        + (Outline ? " pelremex-notification-outline" : string.Empty);
}
