using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic;

public partial class NotData : ComponentBase
{
    /// <summary>
    /// Text to show as the no-data message (defaults to <see cref="PelremexText.NoData"/>).
    /// </summary>
    [Parameter]
    public string? Text { get; set; }

    /// <summary>
    /// These injected services are not used in this class's own code.
    /// </summary>
    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private PelremexJSInterop jsI { get; set; } = default!;

    [Inject]
    private IJSRuntime js { get; set; } = default!;

    /// <summary>
    /// Icon css class rendered above the no-data message.
    /// </summary>
    [Parameter]
    public string Icon { get; set; } = " pelremex-search-outline";
}
