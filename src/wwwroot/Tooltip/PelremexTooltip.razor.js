// Shows the tooltip bubble popover on hover or focus, after data-delay ms, at data-placement.
export function init(wrapper, bubble) {
    let timer;
    const gap = 6;

    const place = () => {
        const r = wrapper.getBoundingClientRect();
        const b = bubble.getBoundingClientRect();
        const [top, left] = {
            bottom: [r.bottom + gap, r.left + (r.width - b.width) / 2],
            left: [r.top + (r.height - b.height) / 2, r.left - b.width - gap],
            right: [r.top + (r.height - b.height) / 2, r.right + gap]
        }[bubble.dataset.placement] ?? [r.top - b.height - gap, r.left + (r.width - b.width) / 2];
        bubble.style.top = `${Math.max(0, top)}px`;
        bubble.style.left = `${Math.max(0, left)}px`;
    };
    const show = () => {
        clearTimeout(timer);
        timer = setTimeout(() => {
            if (!bubble.isConnected || !bubble.textContent.trim()) return;
            bubble.showPopover();
            place();
        }, Number(bubble.dataset.delay) || 0);
    };
    const hide = () => {
        clearTimeout(timer);
        if (bubble.matches(':popover-open')) bubble.hidePopover();
    };
    const onKeyDown = e => { if (e.key === 'Escape') hide(); };
    const events = { mouseenter: show, mouseleave: hide, focusin: show, focusout: hide, keydown: onKeyDown };

    for (const [name, handler] of Object.entries(events)) wrapper.addEventListener(name, handler);
    return {
        dispose() {
            hide();
            for (const [name, handler] of Object.entries(events)) wrapper.removeEventListener(name, handler);
        }
    };
}
