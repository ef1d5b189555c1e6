// The combo box option list popover, placed under its input.
export function show(list, input, offset) {
    if (!list) return;
    if (!list.matches(':popover-open')) {
        list.showPopover();
        // While the list is shown, Enter on the input only picks an option: its default, the
        // submit of the form around it, is cancelled until hide().
        list.keys = new AbortController();
        input.addEventListener('keydown', e => { if (e.key === 'Enter') e.preventDefault(); }, { signal: list.keys.signal });
    }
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
    list?.keys?.abort();
    if (list?.matches(':popover-open')) list.hidePopover();
}
