// Breadcrumb entry of Pelremex.Entities.Basic, the maker's entity package that this library uses
// and that is not published with it.
namespace Pelremex.Entities.Basic.UI;

public class BreadcrumbItem
{
    public string Text { get; set; }
    public string? URL { get; set; }
    public string? Icon { get; set; }
}
