// The combo box option list popover, placed under its input.
export function show(list, input, offset) {
    if (!list) return;
    if (!list.matches(':popover-open')) list.showPopover();
    update(list, input, offset);
}

export function update(list, input, offset) {
    if (!list?.matches(':popover-open')) return;
    const anchor = input.closest('.pelremex-cont-input') ?? input;
    const rect = anchor.getBoundingClientRect();
    list.style.top = `${rect.bottom + offset / 2}px`;
    list.style.left = `${rect.left}px`;
    list.style.minWidth = `${rect.width}px`;
    list.querySelector('.active')?.scrollIntoView({ block: 'nearest' });
}

export function hide(list) {
    if (list?.matches(':popover-open')) list.hidePopover();
}
