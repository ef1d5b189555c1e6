/*
 * Fallback English texts for the components, used where a component's own Text* parameter is null.
 * Each value is a const, so C# copies it into every assembly that reads it at compile time, and a
 * changed text reaches other assemblies only after they are rebuilt.
 */
namespace Pelremex.Component.Basic.Constants;

/// <summary>
/// Default texts of the components, used wherever a component's own Text* parameter is left null.
/// </summary>
public static class PelremexText
{
    public const string Accept = "Accept";
    public const string All = "All";
    public const string Assigned = "Assigned";
    public const string AssignSelected = "Assign selected";
    public const string AutoMode = "Automatic mode";
    public const string Cancel = "Cancel";
    public const string ClearFilter = "Clear filter";
    public const string Close = "Close";
    public const string ColorBlue = "Blue";
    public const string ColorCustom = "Custom color";
    public const string ColorGreen = "Green";
    public const string ColorOrange = "Orange";
    public const string ColorPurple = "Purple";
    public const string ColorRed = "Red";
    public const string ColorYellow = "Yellow";
    public const string DarkMode = "Dark mode";
    /// <summary>
    /// These three error texts are full sentences ending in a period, unlike the short labels
    /// around them.
    /// </summary>
    public const string ErrorExtension = "The file type is not allowed.";
    public const string ErrorMaxFiles = "Too many files were selected.";
    public const string ErrorTooBig = "The file is too big.";
    public const string Exchange = "Exchange";
    public const string FileName = "Name";
    public const string FileSize = "Size";
    public const string FirstPage = "First page";
    public const string IconAction = "Action";
    /// <summary>
    /// Lower case, unlike the capitalised labels here.
    /// </summary>
    public const string Items = "items";
    public const string Language = "Language";
    public const string LastPage = "Last page";
    public const string LightMode = "Light mode";
    public const string Maximize = "Maximize";
    public const string MoreActions = "More actions";
    public const string NextPage = "Next page";
    public const string NoData = "No data";
    public const string NoResults = "No results";
    public const string Notifications = "Notifications";
    /// <summary>
    /// Lower case, like Items.
    /// </summary>
    public const string Of = "of";
    public const string Page = "Page";
    public const string PageSize = "Page size";
    public const string PreviousPage = "Previous page";
    public const string Refresh = "Refresh";
    public const string RemoveFile = "Remove file";
    public const string Restore = "Restore";
    public const string Save = "Save";
    public const string Search = "Search";
    public const string SelectAll = "Select all";
    public const string SelectRow = "Select row";
    public const string ShowHidePassword = "Show or hide password";
    /// <summary>
    /// Only help text: nothing in this class parses it, so the operators it lists are not checked
    /// against any filter code here and must be edited by hand if the filter syntax changes.
    /// </summary>
    public const string SmartFilterHelp = "Filters: =, !=, <, <=, >, >=, ^start, $end, !not, a..b, null, !null; | for or";
    /// <summary>
    /// Ends in the single ellipsis character (…), not three dots, which matters when comparing or
    /// searching for this text.
    /// </summary>
    public const string SmartFilterPlaceholder = "Filter…";
    public const string ThemeColor = "Theme color";
    public const string ToggleMenu = "Toggle menu";
    public const string UnassignSelected = "Unassign selected";
    public const string Unassigned = "Unassigned";
    public const string UploadBrowse = "Drop files here or click to browse";
    public const string UploadTitle = "Upload files";
}
