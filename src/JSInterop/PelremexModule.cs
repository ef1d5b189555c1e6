// Script address helper of Pelremex.JSInterop.Base, the maker's interop package that this library
// uses and that is not published with it.
using System.Reflection;

namespace Pelremex.JSInterop.Base;

public static class PelremexModule
{
    private static readonly string Version = Uri.EscapeDataString(
        typeof(PelremexModule).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
        ?? typeof(PelremexModule).Assembly.GetName().Version?.ToString()
        ?? "0");

    /// <summary>
    /// The address to import a script from: the path with the library's version as its query, so
    /// that a new version is not served from the browser's cache.
    /// </summary>
    public static string Path(string path) => $"{path}?v={Version}";
}
