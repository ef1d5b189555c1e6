using Pelremex.Entities.Basic.UI;

namespace Pelremex.Component.Basic.Modal
{
    /// <summary>
    /// Configuración de una modal (las abiertas con IPelremexModal.ShowAsync).
    /// </summary>
    public sealed class ModalOptions
    {
        /// <summary>
        /// Ancho de la modal.
        /// </summary>
        public PelremexWidth Width { get; set; } = PelremexWidth.W65;

        /// <summary>
        /// Ancho opcional al maximizar o restaurar.
        /// </summary>
        public PelremexWidth? WidthMaximize { get; set; }

        /// <summary>Permite arrastrar la modal.</summary>
        public bool Draggable { get; set; } = true;

        /// <summary>Permite redimensionar la modal.</summary>
        public bool Resizable { get; set; }

        /// <summary>Cierra al hacer clic en la zona fuera de la modal.</summary>
        public bool ClosedInteractive { get; set; } = true;

        /// <summary>Muestra la cabecera (título + botón cerrar).</summary>
        public bool ShowHead { get; set; } = true;

        /// <summary>Aplica padding al cuerpo de la modal.</summary>
        public bool BodyPadding { get; set; } = true;

        /// <summary>Botones de maximizar/restaurar y cerrar en la cabecera.</summary>
        public bool ShowOptions { get; set; } = true;

        /// <summary>Modo sólido (por defecto) u outline para colorear la modal.</summary>
        public bool Outline { get; set; }

        /// <summary>Clases extra para la modal.</summary>
        public string? Class { get; set; }

        /// <summary>Texto del botón de cerrar la cabecera (null = texto por defecto).</summary>
        public string? TextClose { get; set; }
    }

    /// <summary>
    /// Configuración de una confirmación.
    /// </summary>
    public sealed class ConfirmOptions
    {
        /// <summary>Ancho de la confirmación.</summary>
        public PelremexWidth Width { get; set; } = PelremexWidth.W50;

        /// <summary>Permite arrastrarla.</summary>
        public bool Draggable { get; set; } = true;

        /// <summary>Cierra al hacer clic fuera (equivale a cancelar).</summary>
        public bool ClosedInteractive { get; set; } = true;

        /// <summary>Icono que precede al mensaje.</summary>
        public string Icon { get; set; } = "pelremex-question-circle-o";

        /// <summary>Texto del botón confirmar (null = texto por defecto).</summary>
        public string? TextAccept { get; set; }

        /// <summary>Texto del botón cancelar (null = texto por defecto).</summary>
        public string? TextCancel { get; set; }

        /// <summary>True para colorear los botones con borde outline.</summary>
        public bool ButtonOutline { get; set; }

        /// <summary>Clases extra para la confirmación.</summary>
        public string? Class { get; set; }
    }
}
