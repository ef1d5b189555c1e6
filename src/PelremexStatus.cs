namespace Pelremex.Component.Basic
{
    /// <summary>Semantic color of an indicator, badge, or message.</summary>
    public enum PelremexStatus
    {
        /// <summary>
        /// Default value of the enum, used when no status is given.
        /// </summary>
        Neutral,
        Brand,
        Info,
        Success,
        Warning,
        Danger
    }
}
