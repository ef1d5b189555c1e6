using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Pelremex.Component.Basic.Modal
{
    /// <summary>
    /// Opens modal dialogs rendered by <see cref="PelremexModalHost"/>.
    /// </summary>
    public interface IPelremexModal
    {
        /// <summary>
        /// Shows a component as a modal dialog.
        /// Use the optional <paramref name="parameters"/> to populate the component (one-way, on initialization).
        /// Returns a value that completes with the <see cref="ModalResult"/> when the dialog closes.
        /// </summary>
        Task<ModalResult> ShowAsync<TComponent>(string title = null,
                                                IDictionary<string, object> parameters = null,
                                                ModalOptions options = null) where TComponent : IComponent;
        /// <summary>
        /// Shows an inline fragment as a modal dialog.
        /// The fragment receives the <see cref="PelremexModalReference"/> as context and may
        /// two-way bind to parent fields (e.g. edit forms).
        /// Returns a value that completes with the <see cref="ModalResult"/> when the dialog closes.
        /// </summary>
        Task<ModalResult> ShowAsync(RenderFragment<PelremexModalReference> content,
                                    string title = null,
                                    ModalOptions options = null);
        /// <summary>
        /// Shows a confirmation dialog ("OK" / "Cancel").
        /// Returns <c>true</c> if confirmed.
        /// </summary>
        Task<bool> ConfirmAsync(string title, string message, ConfirmOptions options = null);
    }
}
