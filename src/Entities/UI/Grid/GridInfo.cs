// Grid request and response entities of Pelremex.Entities.Basic, the maker's entity package that
// this library uses and that is not published with it.
namespace Pelremex.Entities.Basic.UI.Grid;

/// <summary>Page, page size, filters and sort of a grid read.</summary>
public class GridInfo
{
    public int Page { get; set; }
    public int PageSize { get; set; }
    public List<FilterInfo>? FilterInfo { get; set; }
    public SortInfo? SortInfo { get; set; }
}

/// <summary>The filter text of one column.</summary>
public class FilterInfo
{
    public string ColumnFilter { get; set; }
    public string? ValueFilter { get; set; }
}

/// <summary>The column and direction of the sort.</summary>
public class SortInfo
{
    public string ColumnSort { get; set; }
    public SortDirection SortDirection { get; set; }
}

public enum SortDirection
{
    None,
    Asc,
    Desc
}

/// <summary>
/// What a server-mode grid hands its ReadItems handler: the request in GridInfo, and the response
/// that the handler fills.
/// </summary>
public class GridResponse<TItem>
{
    public GridInfo GridInfo { get; set; }
    public PelremexPaginatedResponse<TItem> PelremexPaginatedResponse { get; set; }
}

/// <summary>One page of items and the total count over all pages.</summary>
public class PelremexPaginatedResponse<TItem>
{
    public IEnumerable<TItem>? PageItems { get; set; }
    public int TotalItems { get; set; }
}
