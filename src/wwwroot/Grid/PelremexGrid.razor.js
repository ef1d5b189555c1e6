// Row clicks and column widths of a PelremexGrid, reported to .NET.
const attached = new WeakMap();

export function attach(grid, dotNetRef, rowsClickable, reportWidths) {
    detach(grid);
    const handlers = {};

    if (rowsClickable) {
        const onRow = (e, doubleClick) => {
            const row = e.target.closest('[data-aui-row]');
            // The row's own inputs and buttons handle their clicks.
            if (!row || !grid.contains(row) || e.target.closest('input, button, select, textarea, a, label')) return;
            dotNetRef.invokeMethodAsync('RowClickedFromJs', Number(row.dataset.auiRow), doubleClick, e.ctrlKey || e.metaKey);
        };
        handlers.click = e => onRow(e, false);
        handlers.dblclick = e => onRow(e, true);
    }
    if (reportWidths) {
        // Raised by pelremex-interop.js when a column drag ends.
        handlers['aui-column-resized'] = () => {
            const widths = {};
            grid.querySelectorAll('[role=columnheader][data-aui-col]').forEach(header =>
                widths[header.dataset.auiCol] = header.getBoundingClientRect().width);
            dotNetRef.invokeMethodAsync('ColumnWidthsFromJs', widths);
        };
    }

    for (const [name, handler] of Object.entries(handlers)) grid.addEventListener(name, handler);
    attached.set(grid, handlers);
}

export function resetWidths(grid) {
    [...grid.style].filter(name => name.startsWith('--aui-w-')).forEach(name => grid.style.removeProperty(name));
}

export function detach(grid) {
    const handlers = attached.get(grid);
    if (!handlers) return;
    for (const [name, handler] of Object.entries(handlers)) grid.removeEventListener(name, handler);
    attached.delete(grid);
}
