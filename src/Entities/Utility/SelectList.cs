// Value and name pair of Pelremex.Entities.Basic, the maker's entity package that this library uses
// and that is not published with it.
namespace Pelremex.Entities.Basic.Utility;

public class SelectList<T>
{
    public T Value { get; set; }
    public string Name { get; set; }
}
