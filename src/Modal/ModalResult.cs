namespace Pelremex.Component.Basic.Modal
{
    /// <summary>
    /// Resultado de una modal. Cuando la modal se cierra sin más con Cancel(),
    /// queda marcado como cancelado.
    /// </summary>
    public sealed class ModalResult
    {
        /// <summary>
        /// Private so the only states are Ok with optional data and Cancel with null data.
        /// </summary>
        private ModalResult(bool cancelled, object? data)
        {
            Cancelled = cancelled;
            Data = data;
        }

        /// <summary>
        /// True si la modal se cerró sin confirmar.
        /// </summary>
        public bool Cancelled { get; }

        /// <summary>
        /// Dato devuelto al cerrar la modal; puede ser null.
        /// </summary>
        public object? Data { get; }

        /// <summary>
        /// Resultado tipado; devuelve default tanto para datos nulos como para
        /// tipos incompatibles.
        /// </summary>
        public T? GetData<T>() => Data is T typed ? typed : default;

        /// <summary>Factoría del resultado exitoso.</summary>
        public static ModalResult Ok(object? data = null) => new(cancelled: false, data);

        /// <summary>Factoría del resultado de cancelación.</summary>
        public static ModalResult Cancel() => new(cancelled: true, data: null);
    }
}
