using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Pelremex.Component.Basic.Modal
{
    /// <summary>Estado interno de una modal abierta (Modal y Confirm).</summary>
    internal sealed class PelremexModalInstance
    {
        public required PelremexModalReference Reference { get; init; }
        public ModalOptions Options { get; init; } = new();
        public string? Title { get; init; }
        public RenderFragment? Content { get; init; }

        // Confirmaciones
        public bool IsConfirm { get; init; }
        public string? Message { get; init; }
        public ConfirmOptions? ConfirmOptions { get; init; }
    }

    /// <summary>
    /// Gestiona las modales y confirmaciones abiertas por la aplicación.
    /// </summary>
    internal sealed class PelremexModalService : IPelremexModal
    {
        // Solo se toca desde la sesión del circuito (mismo hilo de renderizado).
        private readonly List<PelremexModalInstance> _modals = new();

        /// <summary>Modales actualmente abiertas (mismo hilo que el host).</summary>
        public IReadOnlyList<PelremexModalInstance> Modals => _modals;

        /// <summary>
        /// Host que está mostrando las modales. Mientras sea null, las llamadas
        /// a ShowAsync/ConfirmAsync fallan: es un error de configuración de la
        /// aplicación (falta PelremexModalHost o PelremexLayoutMenu en el layout).
        /// </summary>
        internal object? ActiveHost { get; set; }

        /// <summary>
        /// Se dispara al abrir o cerrar una modal para que el host se repinte.
        /// </summary>
        internal event Action? Changed;

        public async Task<bool> ConfirmAsync(string title, string message, ConfirmOptions? options = null)
        {
            ModalResult result = await Open(r => new PelremexModalInstance()
            {
                Reference = r,
                Title = title,
                Message = message,
                IsConfirm = true,
                ConfirmOptions = options ?? new ConfirmOptions()
            }).Result;
            // Data debe ser un bool para distinguir el botón aceptar del cancelar.
            return !result.Cancelled && result.Data is true;
        }

        public Task<ModalResult> ShowAsync<TComponent>(string? title = null,
            IDictionary<string, object?>? parameters = null,
            ModalOptions? options = null) where TComponent : IComponent
            => Open(r => new PelremexModalInstance()
            {
                Reference = r,
                Title = title,
                Options = options ?? new ModalOptions(),
                Content = builder =>
                {
                    // Sequence numbers are fixed constants because this fragment always has the
                    // same shape; attributes passed in parameters must match parameters of
                    // TComponent.
                    builder.OpenComponent<TComponent>(0);
                    if (parameters is not null)
                        builder.AddMultipleAttributes(1, parameters);
                    builder.CloseComponent();
                }
            }).Result;

        public Task<ModalResult> ShowAsync(RenderFragment<PelremexModalReference> content,
            string? title = null, ModalOptions? options = null)
        {
            ArgumentNullException.ThrowIfNull(content);

            return Open(r => new PelremexModalInstance()
            {
                Reference = r,
                Title = title,
                Options = options ?? new ModalOptions(),
                Content = content(r)
            }).Result;
        }

        private PelremexModalReference Open(Func<PelremexModalReference, PelremexModalInstance> create)
        {
            // Checked before anything is created, so a missing host leaves the list unchanged and
            // no task is left pending.
            if (ActiveHost is null)
            {
                throw new InvalidOperationException(
                    "No hay ningún PelremexModalHost en la página. Usa PelremexLayoutMenu o " +
                    "añade <PelremexModalHost /> en tu layout.");
            }

            PelremexModalReference reference = new(Closed);
            // Added before Changed fires so the host sees the new instance when it repaints.
            _modals.Add(create(reference));
            Changed?.Invoke();
            return reference;
        }

        private void Closed(PelremexModalReference reference)
        {
            // RemoveAll by reference; if the instance is already gone, no repaint is raised.
            if (_modals.RemoveAll(m => ReferenceEquals(m.Reference, reference)) > 0)
                Changed?.Invoke();
        }
    }
}
