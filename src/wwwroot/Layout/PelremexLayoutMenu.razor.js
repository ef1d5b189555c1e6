// Applies the layout's theme colour and mode; "auto" follows the system and reports its changes.
const media = matchMedia('(prefers-color-scheme: dark)');
let listener = null;
let variableNames = [];

export function apply(color, mode, applyToDocument, dotNetRef, heightTop, variables) {
    dispose();
    const root = document.documentElement;
    const isDark = () => mode === 'dark' || (mode === 'auto' && media.matches);
    const setMode = () => {
        if (!applyToDocument) return;
        root.dataset.auiMode = isDark() ? 'dark' : 'light';
        root.style.colorScheme = root.dataset.auiMode;
    };

    if (applyToDocument) {
        root.dataset.auiColor = color;
        root.style.setProperty('--top-height', `${heightTop}px`);
        variableNames.forEach(name => root.style.removeProperty(name));
        variableNames = Object.keys(variables ?? {});
        variableNames.forEach(name => root.style.setProperty(name, variables[name]));
    }
    setMode();

    if (mode === 'auto') {
        listener = () => {
            setMode();
            dotNetRef.invokeMethodAsync('OnSystemModeChanged', media.matches);
        };
        media.addEventListener('change', listener);
    }
    return isDark();
}

export function dispose() {
    if (listener) media.removeEventListener('change', listener);
    listener = null;
}
