/*
 * Holds a filter operator with one or two optional string values.
 */
namespace Pelremex.Component.Basic.Grid;

public sealed record GridFilterCondition(
    GridFilterOperator Operator,
    string? Value,
    string? Value2 = null);
