// The page helpers behind PelremexJSInterop.

// A drag grip on a column header: it sets --aui-w-<column> on the grid while dragging and tells the
// grid module (PelremexGrid.razor.js) when the drag ends.
export function ResizableColumn(selector) {
    const header = document.querySelector(selector);
    const grid = header?.closest('.pelremex-grid');
    if (!grid || header.querySelector(':scope > .aui-col-grip')) return;

    const grip = document.createElement('span');
    grip.className = 'aui-col-grip';
    grip.setAttribute('aria-hidden', 'true');
    header.appendChild(grip);

    grip.addEventListener('pointerdown', e => {
        e.preventDefault();
        e.stopPropagation();
        const startX = e.clientX;
        const startWidth = header.getBoundingClientRect().width;
        const move = ev => grid.style.setProperty(`--aui-w-${header.dataset.auiCol}`, `${Math.max(48, startWidth + ev.clientX - startX)}px`);
        const end = () => {
            grip.removeEventListener('pointermove', move);
            grip.removeEventListener('pointerup', end);
            grip.removeEventListener('pointercancel', end);
            grid.dispatchEvent(new CustomEvent('aui-column-resized', { bubbles: true }));
        };
        grip.setPointerCapture(e.pointerId);
        grip.addEventListener('pointermove', move);
        grip.addEventListener('pointerup', end);
        grip.addEventListener('pointercancel', end);
    });
}

export function SetInputValue(element, value) {
    if (element) element.value = value;
}

// A notification in the page, for when no toast host is rendered; it uses the toast host's classes.
export function Notification(notification) {
    let host = document.querySelector('.aui-page-notifications');
    if (!host) {
        host = document.createElement('div');
        host.className = 'aui-toast-host aui-page-notifications';
        host.setAttribute('popover', 'manual');
        host.setAttribute('role', 'region');
        document.body.appendChild(host);
    }

    const toast = document.createElement('div');
    toast.className = `cont-pelremex-notification ${notification.style}`;
    toast.setAttribute('role', notification.type === 2 || notification.type === 3 ? 'alert' : 'status');
    const body = document.createElement('div');
    body.className = 'body-pelremex-notification';
    const icon = document.createElement('i');
    icon.className = notification.icon ?? '';
    icon.setAttribute('aria-hidden', 'true');
    const message = document.createElement('span');
    message[notification.allowHtml ? 'innerHTML' : 'textContent'] = notification.message ?? '';
    const close = document.createElement('button');
    close.type = 'button';
    close.className = 'aui-reset-button pelremex-cancel-outline pelremex-notification-close';
    close.setAttribute('aria-label', 'Close');
    body.append(icon, message, close);
    toast.append(body);

    const remove = () => {
        toast.remove();
        if (!host.childElementCount && host.matches(':popover-open')) host.hidePopover();
    };
    close.addEventListener('click', remove);
    if (notification.time > 0) {
        toast.style.animation = `${notification.time}s notification`;
        if (notification.showLoad) {
            const bar = document.createElement('div');
            bar.className = 'cont-life-time-pelremex-notification';
            bar.innerHTML = `<div class="life-time-pelremex-notification" style="animation: ${notification.time}s time-notification"></div>`;
            toast.append(bar);
        }
        setTimeout(remove, notification.time * 1000 + 100);
    }

    host.prepend(toast);
    // Shown again so that it stands above a dialog opened since.
    if (host.matches(':popover-open')) host.hidePopover();
    host.showPopover();
}

// Files pasted into the target are handed to the file input as if they had been picked.
export function GetPasteFunctionReference(input, target) {
    const onPaste = e => {
        const files = e.clipboardData?.files;
        if (!input || !files?.length) return;
        e.preventDefault();
        const transfer = new DataTransfer();
        for (const file of files) transfer.items.add(file);
        input.files = transfer.files;
        input.dispatchEvent(new Event('change', { bubbles: true }));
    };
    target?.addEventListener('paste', onPaste);
    return { dispose: () => target?.removeEventListener('paste', onPaste) };
}
