namespace Pelremex.Component.Basic.Grid
{
    /// <summary>
    /// Comparison used by <see cref="GridFilter"/> to match a cell value
    /// against the typed filter term.
    /// </summary>
    public enum GridFilterOperator
    {
        /// <summary>
        /// Contains is the default value; Between takes two terms, while IsNull and IsNotNull
        /// ignore the typed term.
        /// </summary>
        Contains,
        NotContains,
        Equals,
        NotEquals,
        GreaterThan,
        GreaterOrEqual,
        LessThan,
        LessOrEqual,
        StartsWith,
        EndsWith,
        Between,
        IsNull,
        IsNotNull
    }
}
