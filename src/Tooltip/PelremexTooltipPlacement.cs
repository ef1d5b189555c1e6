namespace Pelremex.Component.Basic.Tooltip
{
    /// <summary>
    /// Where the tip sits relative to the trigger.
    /// </summary>
    public enum PelremexTooltipPlacement
    {
        /// <summary>
        /// Top is the default value of the enum when no placement is set.
        /// </summary>
        Top,
        Bottom,
        Left,
        Right
    }
}
