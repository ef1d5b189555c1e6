using Pelremex.Component.Basic;
using Pelremex.Example.Components;

var builder = WebApplication.CreateBuilder(args);
// Serves the library's files (_content/Pelremex.Component.Basic/...) from the build output in any
// environment, as `dotnet run` starts the example in Production.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddPelremexComponents();

var app = builder.Build();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
