// Shows the toast host popover while it has toasts; a new toast raises it above an open dialog.
export function sync(host, visible, added) {
    if (!host) return;
    const open = host.matches(':popover-open');
    if (!visible) {
        if (open) host.hidePopover();
        return;
    }
    if (open && !added) return;
    if (open) host.hidePopover();
    host.showPopover();
}
