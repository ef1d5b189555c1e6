using Microsoft.Extensions.DependencyInjection;
using Pelremex.Component.Basic.Modal;
using Pelremex.Component.Basic.Toast;
using Pelremex.JSInterop.Base;

namespace Pelremex.Component.Basic;

public static class PelremexServiceCollectionExtensions
{
    /// <summary>
    /// Registers the services the components inject: the page interop, and the modal and toast
    /// services that PelremexModalHost and PelremexToastHost render.
    /// </summary>
    public static IServiceCollection AddPelremexComponents(this IServiceCollection services)
    {
        services.AddScoped<PelremexJSInterop>();
        services.AddScoped<IPelremexModal, PelremexModalService>();
        services.AddScoped<IPelremexToast, PelremexToastService>();
        return services;
    }
}
