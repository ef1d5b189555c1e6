/*
 * Builds the host markup by hand, and only for the active host. It renders a manual popover region
 * holding one keyed element per service item, newest first. Each toast's classes show its style
 * and whether it is paused or sticky. Its hover handlers pause and resume the countdown, and its
 * button closes it. Toasts that are not sticky can also show a progress bar that runs for the same
 * number of seconds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Pelremex.Component.Basic.Toast;

public partial class PelremexToastHost
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_service is null || !_isActiveHost)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "aui-toast-host");
        builder.AddAttribute(2, "popover", "manual");
        builder.AddAttribute(3, "role", "region");
        builder.AddAttribute(4, "aria-label", PelremexText.Notifications);
        // This is the element that OnAfterRenderAsync passes to the JS sync call.
        builder.AddElementReferenceCapture(5, element => _hostRef = element);

        foreach (var item in _service.Items)
        {
            var notification = item.Notification;
            // Calling GetState during render is what creates each item's state and starts its
            // timer.
            var state = GetState(item);
            var sticky = item.Seconds <= 0;

            builder.OpenElement(6, "div");
            // A null interpolation adds nothing, so the class string may contain extra spaces when
            // the toast is neither paused nor sticky.
            builder.AddAttribute(7, "class", $"cont-pelremex-notification {notification.Style} {(state.Paused ? "aui-paused" : null)} {(sticky ? "aui-sticky" : null)}");
            builder.AddAttribute(8, "role", item.IsAlert ? "alert" : "status");
            // For sticky toasts the null value leaves the style attribute off, so no fade
            // animation runs.
            builder.AddAttribute(9, "style", sticky ? null : $"animation: {item.Seconds}s notification;");
            builder.AddAttribute(10, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () => Pause(item)));
            builder.AddAttribute(11, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => Resume(item)));
            // New items are inserted at the front, so keying by Id keeps each existing element and
            // its running animation tied to its own toast.
            builder.SetKey(item.Id);

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "body-pelremex-notification");

            builder.OpenElement(14, "i");
            builder.AddAttribute(15, "class", notification.Icon);
            builder.AddAttribute(16, "aria-hidden", "true");
            builder.CloseElement();

            // Here Message is inserted as raw markup; the else branch renders it as encoded text.
            if (notification.AllowHtml)
            {
                builder.OpenElement(17, "span");
                builder.AddContent(18, new MarkupString(notification.Message ?? string.Empty));
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(19, "span");
                builder.AddContent(20, notification.Message);
                builder.CloseElement();
            }

            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "type", "button");
            builder.AddAttribute(23, "class", "aui-reset-button pelremex-cancel-outline pelremex-notification-close");
            builder.AddAttribute(24, "aria-label", PelremexText.Close);
            builder.AddAttribute(25, "title", PelremexText.Close);
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(item)));
            builder.CloseElement();

            builder.CloseElement();

            // The bar animates for item.Seconds, matching the toast's own animation.
            if (notification.ShowLoad && !sticky)
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "cont-life-time-pelremex-notification");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "life-time-pelremex-notification");
                builder.AddAttribute(31, "style", $"animation: {item.Seconds}s time-notification;");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
