namespace Pelremex.Component.Basic.Grid;

/// <summary>
/// Represents an entity shown by <see cref="PelremexGrid{TItem}"/>.
/// </summary>
public interface IPelremexGridItem
{
	/// <summary>Gets the entity identifier.</summary>
	string Id { get; }

	/// <summary>Gets the entity version.</summary>
	long Version { get; }
}
