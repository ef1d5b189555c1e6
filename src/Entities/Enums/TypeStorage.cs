// Storage unit enum of Pelremex.Entities.Basic, the maker's entity package that this library uses
// and that is not published with it.
namespace Pelremex.Entities.Basic.Enums;

/// <summary>Unit of a size such as MaxFileSize; each unit is 1024 of the one before.</summary>
public enum TypeStorage
{
    Byte,
    KiloByte,
    MegaByte,
    GigaByte
}
