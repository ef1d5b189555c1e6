// Opens a BaseModal <dialog>: Escape, dragging by the head and resizing. It opens non-modally,
// since its full-viewport layer (dimmed in pelremex.css) already covers the page, and a modal
// dialog would make the toasts and notifications drawn above it unclickable.
let layer = 1000;

export function open(dialog, content, dotNetRef, options) {
    // Above the page and its full-page loader (z-index 1000), in the order the dialogs open.
    dialog.style.zIndex = ++layer;
    dialog.show();

    // Blazor owns the open state: Escape only asks .NET to close, or does nothing.
    const onKeyDown = e => {
        if (e.key !== 'Escape') return;
        e.preventDefault();
        if (options.esc) dotNetRef.invokeMethodAsync('RequestClose');
    };
    dialog.addEventListener('keydown', onKeyDown);

    const head = content.querySelector('.head-pelremex-modal');
    let x = 0, y = 0, drag = null;
    const onDown = e => {
        if (e.button !== 0 || e.target.closest('button')) return;
        drag = { x: e.clientX - x, y: e.clientY - y };
        head.setPointerCapture(e.pointerId);
    };
    const onMove = e => {
        if (!drag) return;
        x = e.clientX - drag.x;
        y = e.clientY - drag.y;
        content.style.translate = `${x}px ${y}px`;
    };
    const onUp = () => drag = null;
    if (options.draggable && head) {
        head.classList.add('is-draggable');
        head.addEventListener('pointerdown', onDown);
        head.addEventListener('pointermove', onMove);
        head.addEventListener('pointerup', onUp);
    }
    if (options.resize) content.classList.add('is-resizable');

    return {
        resetPosition() {
            x = y = 0;
            content.style.translate = content.style.width = content.style.height = '';
        },
        dispose() {
            dialog.removeEventListener('keydown', onKeyDown);
            head?.removeEventListener('pointerdown', onDown);
            head?.removeEventListener('pointermove', onMove);
            head?.removeEventListener('pointerup', onUp);
            if (dialog.open) dialog.close();
        }
    };
}
