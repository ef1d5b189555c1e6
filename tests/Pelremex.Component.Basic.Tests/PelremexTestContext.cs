using Bunit;
using Pelremex.Component.Basic;

namespace Pelremex.Component.Basic.Tests;

/// <summary>
/// A bUnit context with the library's services as an app registers them, and JS interop in loose
/// mode (the scripts do not run here; tests call the JSInvokable methods as the scripts would).
/// </summary>
public abstract class PelremexTestContext : BunitContext
{
    protected PelremexTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddPelremexComponents();
    }
}
