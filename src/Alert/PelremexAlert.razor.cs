/*
 * Renders an alert box whose CSS modifier and ARIA role follow Status, with an optional icon,
 * title, body text or child markup, action area and close button. Whether it shows depends only on
 * the private _visible flag, which starts true. Clicking close clears the flag and then raises
 * OnClose. Show sets the flag again and asks for a render. Parameters from the parent never touch
 * the flag, so an alert the user closed stays hidden until Show is called.
 */
using System.Threading.Tasks;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.Alert;


public class PelremexAlert : ComponentBase
{
  // Logic
  protected override void BuildRenderTree(RenderTreeBuilder __builder)
  {
    // When hidden, nothing is emitted at all, not even an empty wrapper element.
    if (_visible)
    {
      __builder.OpenElement(0, "div");
      // Class is appended after a space even when null. With Class null the attribute ends in a
      // single trailing space after the Css value.
      __builder.AddAttribute(1, "class", "aui-alert aui-alert--" + PelremexStatusExtensions.Css(Status) + " " + Class);
      // Warning and Danger get role alert, which assistive technology announces at once. Every
      // other status gets the less intrusive status role.
      __builder.AddAttribute(2, "role", Status == PelremexStatus.Warning || Status == PelremexStatus.Danger ? "alert" : "status");
      __builder.AddAttribute(3, "b-yly9c01ks1");
      if (ShowIcon)
      {
        __builder.OpenElement(4, "i");
        // A non-null Icon replaces the status default entirely rather than adding to it.
        __builder.AddAttribute(5, "class", (Icon ?? PelremexStatusExtensions.Icon(Status)) + " aui-alert__icon");
        __builder.AddAttribute(6, "aria-hidden", "true");
        __builder.AddAttribute(7, "b-yly9c01ks1");
        __builder.CloseElement();
      }
      __builder.OpenElement(8, "div");
      __builder.AddAttribute(9, "class", "aui-alert__body");
      __builder.AddAttribute(10, "b-yly9c01ks1");
      if (!string.IsNullOrEmpty(Title))
      {
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "class", "aui-alert__title");
        __builder.AddAttribute(13, "b-yly9c01ks1");
        __builder.AddContent(14, Title);
        __builder.CloseElement();
      }

      // ChildContent takes precedence: when both it and Text are set, Text is not rendered.
      if (ChildContent != null)
      {
        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", "aui-alert__text");
        __builder.AddAttribute(17, "b-yly9c01ks1");
        __builder.AddContent(18, ChildContent);
        __builder.CloseElement();
      }
      else if (!string.IsNullOrEmpty(Text))
      {
        __builder.OpenElement(19, "div");
        __builder.AddAttribute(20, "class", "aui-alert__text");
        __builder.AddAttribute(21, "b-yly9c01ks1");
        __builder.AddContent(22, Text);
        __builder.CloseElement();
      }

      if (Actions != null)
      {
        __builder.OpenElement(23, "div");
        __builder.AddAttribute(24, "class", "aui-alert__actions");
        __builder.AddAttribute(25, "b-yly9c01ks1");
        __builder.AddContent(26, Actions);
        __builder.CloseElement();
      }

      // Closes the body div, so the close button sits beside the body rather than inside it.
      __builder.CloseElement();
      if (Closable)
      {
        __builder.OpenElement(27, "button");
        __builder.AddAttribute(28, "type", "button");
        __builder.AddAttribute(29, "class", "aui-alert__close");
        // The button holds only an icon, so this text is its accessible name as well as its
        // tooltip.
        __builder.AddAttribute(30, "aria-label", CloseText ?? PelremexText.Close);
        __builder.AddAttribute(31, "title", CloseText ?? PelremexText.Close);
        // An EventCallback created with this component as receiver makes Blazor render the
        // component after CloseAsync finishes, which is what hides the alert.
        __builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        __builder.AddAttribute(33, "b-yly9c01ks1");
        __builder.AddMarkupContent(34, "<i class=\"pelremex-cancel\" aria-hidden=\"true\" b-yly9c01ks1></i>");
        __builder.CloseElement();
      }

      __builder.CloseElement();
    }
  }

  // Properties
  [Parameter]
  public string? Title { get; set; }
  [Parameter]
  public string? Text { get; set; }
  [Parameter]
  public RenderFragment? ChildContent { get; set; }
  [Parameter]
  public RenderFragment? Actions { get; set; }
  [Parameter]
  public PelremexStatus Status { get; set; } = PelremexStatus.Info;
  [Parameter]
  public bool ShowIcon { get; set; } = true;
  [Parameter]
  public string? Icon { get; set; }
  [Parameter]
  public bool Closable { get; set; }
  [Parameter]
  public EventCallback OnClose { get; set; }
  [Parameter]
  public string? CloseText { get; set; }
  [Parameter]
  public string? Class { get; set; }

  // Logic
  public void Show()
  {
    _visible = true;
    // Show is called outside any event handler, so without this call the new flag would not
    // render.
    StateHasChanged();
  }

  // Private Methods
  private async Task CloseAsync()
  {
    // The flag is cleared before OnClose is awaited, so the parent's handler already runs with the
    // alert closed.
    _visible = false;
    await OnClose.InvokeAsync();
  }

  // Inyections
  [Inject]
  private NavigationManager navigationManager { get; set; } = default!;
  [Inject]
  private PelremexJSInterop jsI { get; set; } = default!;
  [Inject]
  private IJSRuntime js { get; set; } = default!;

  // Private Properties
  private bool _visible = true;
}
