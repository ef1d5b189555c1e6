using Pelremex.Entities.Basic.UI;
namespace Pelremex.Component.Basic.Toast
{
    /// <summary>
    /// Shows toast notifications rendered by <see cref="PelremexToastHost"/>.
    /// Inject <see cref="IPelremexToast"/> to raise notifications from anywhere in your app.
    /// </summary>
    public interface IPelremexToast
    {
        /// <summary>
        /// Shows the given notification.
        /// </summary>
        void Show(Notification notification);
        /// <summary>
        /// Shows a notification with the given message.
        /// </summary>
        void Show(string message, PelremexStyle style = default, string icon = null, int seconds = 5, bool outline = true);
        /// <summary>
        /// Shows a success notification.
        /// </summary>
        void Success(string message, int seconds = 5);
        /// <summary>
        /// Shows an error notification (stays longer by default).
        /// </summary>
        void Error(string message, int seconds = 8);
        /// <summary>
        /// Shows a warning notification.
        /// </summary>
        void Warning(string message, int seconds = 6);
        /// <summary>
        /// Shows an info notification.
        /// </summary>
        void Info(string message, int seconds = 5);
        /// <summary>
        /// Removes all notifications.
        /// </summary>
        void Clear();
    }
}
