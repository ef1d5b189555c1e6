// UI enums of Pelremex.Entities.Basic, the maker's entity package that this library uses and that
// is not published with it.
namespace Pelremex.Entities.Basic.UI;

/// <summary>Width of a modal window (see GetClassCSSPelremexWidth).</summary>
public enum PelremexWidth
{
    Medium,
    W50,
    W65
}

/// <summary>Colour style of a button or a notification.</summary>
public enum PelremexStyle
{
    Basic,
    Success,
    Danger,
    Warning,
    Dark,
    Info,
    Light,
    PrimaryGradient
}

/// <summary>The HTML type of a button; Submit is the HTML default.</summary>
public enum ButtonType
{
    Submit,
    Button,
    Reset
}

/// <summary>Colour theme of the layout.</summary>
public enum PelremexTheme
{
    Yellow,
    Orange,
    Red,
    Green,
    Blue,
    Purple,
    Custom
}

public enum PelremexThemeMode
{
    Light,
    Dark,
    Auto
}
