namespace Pelremex.Component.Basic
{
    /// <summary>CSS name and default icon of a <see cref="PelremexStatus"/>.</summary>
    public static class PelremexStatusExtensions
    {
        /// <summary>The status name in lower case, e.g. "danger".</summary>
        public static string Css(this PelremexStatus status) => status.ToString().ToLowerInvariant();

        public static string Icon(this PelremexStatus status) => status switch
        {
            PelremexStatus.Success => "pelremex-ok-circled",
            PelremexStatus.Warning => "pelremex-attention",
            PelremexStatus.Danger => "pelremex-cancel-circled",
            _ => "pelremex-info-circled"
        };
    }
}
