// The dropdown menu popover: placement under the trigger, arrow keys, and closing by the user.
const open_ = new WeakMap();

export function open(trigger, menu, alignEnd, dotNetRef) {
    close(menu, null);
    menu.showPopover();
    const rect = trigger.getBoundingClientRect();
    menu.style.top = `${rect.bottom + 4}px`;
    menu.style.left = `${Math.max(0, alignEnd ? rect.right - menu.offsetWidth : rect.left)}px`;

    const items = () => [...menu.querySelectorAll('[role=menuitem]:not([aria-disabled=true])')];
    items()[0]?.focus();

    const byUser = focusTrigger => {
        close(menu, focusTrigger ? trigger : null);
        dotNetRef.invokeMethodAsync('ClosedByUser');
    };
    const onKeyDown = e => {
        if (e.key === 'Escape') {
            e.preventDefault();
            byUser(true);
        } else if (e.key === 'ArrowDown' || e.key === 'ArrowUp') {
            e.preventDefault();
            const list = items();
            const step = e.key === 'ArrowDown' ? 1 : -1;
            list[(list.indexOf(document.activeElement) + step + list.length) % list.length]?.focus();
        }
    };
    const onPointerDown = e => {
        if (!menu.contains(e.target) && !trigger.contains(e.target)) byUser(false);
    };
    menu.addEventListener('keydown', onKeyDown);
    document.addEventListener('pointerdown', onPointerDown, true);
    open_.set(menu, () => {
        menu.removeEventListener('keydown', onKeyDown);
        document.removeEventListener('pointerdown', onPointerDown, true);
    });
}

export function close(menu, trigger) {
    if (!menu) return;
    open_.get(menu)?.();
    open_.delete(menu);
    if (menu.matches(':popover-open')) menu.hidePopover();
    trigger?.focus();
}
