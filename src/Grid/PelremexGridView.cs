using System.Collections.Generic;

namespace Pelremex.Component.Basic.Grid;

/// <summary>
/// Rows and pagination state returned by <see cref="PelremexGrid{TItem}"/>.
/// </summary>
public sealed record PelremexGridView<TItem>(
	IReadOnlyList<TItem> Rows,
	IReadOnlyList<TItem> PageRows,
	int Total
);
