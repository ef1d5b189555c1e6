using System;
using System.Threading.Tasks;

namespace Pelremex.Component.Basic.Modal
{
    /// <summary>
    /// Referencia a una instancia viva de Modal o Confirm.
    /// También se entrega al contenido abierto con ShowAsync para poder cerrarse desde dentro.
    /// </summary>
    public sealed class PelremexModalReference
    {
        private readonly Action<PelremexModalReference> _onClosed;
        /// <summary>
        /// RunContinuationsAsynchronously keeps awaiting callers from resuming inline inside Close
        /// or Cancel, so a caller's continuation cannot run before the modal has been removed and
        /// the host notified.
        /// </summary>
        private readonly TaskCompletionSource<ModalResult> _result = new(
            TaskCreationOptions.RunContinuationsAsynchronously
        );

        /// <summary>
        /// Fresh per instance; not used for removal, which compares by reference.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Completa con el resultado del componente.
        /// </summary>
        public Task<ModalResult> Result => _result.Task;

        internal PelremexModalReference(Action<PelremexModalReference> onClosed) => _onClosed = onClosed;

        /// <summary>
        /// Cierra la modal con éxito, opcionalmente devolviendo un dato (las
        /// confirmaciones devuelven el bool que el usuario eligió).
        /// </summary>
        public void Close(object? data = null) => Complete(ModalResult.Ok(data));

        /// <summary>
        /// Cierra la modal como cancelada.
        /// Las confirmaciones devuelven un bool falso.
        /// </summary>
        public void Cancel() => Complete(ModalResult.Cancel());

        private void Complete(ModalResult result)
        {
            // Only the first Close or Cancel wins; later calls are ignored, so the result never
            // changes and the close callback runs at most once.
            if (_result.TrySetResult(result))
                _onClosed(this);
        }
    }
}
