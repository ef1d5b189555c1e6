/*
 * Wraps a file picker in a modal dialog that is rendered only while Status is true. The modal body
 * holds a loading overlay and the PelremexUploadFileEmbedded picker, and its footer holds a save
 * button. The picker reports each selection through OnChangeFiles, which refills the private files
 * list. The save button's Status is bound to that list being non-empty. SaveItem passes the list
 * to the Save callback while the overlay is shown, and reports failures as a notification through
 * the injected JS interop. Closing the modal goes through ChangeStatus, which updates Status
 * locally and forwards the value to OnClose.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelremex.Component.Basic.Button;
using Pelremex.Component.Basic.Load;
using Pelremex.Component.Basic.Modal;
using Pelremex.Entities.Basic.Enums;
using Pelremex.Entities.Basic.Static.Notification;
using Pelremex.Entities.Basic.UI;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Pelremex.Component.Basic.UploadFile;


public class PelremexUploadFile : ComponentBase
{
  // Logic
  protected override void BuildRenderTree(RenderTreeBuilder __builder)
  {
    // Nothing is rendered while Status is false. The picker is built anew on each opening, so the
    // held files are dropped on closing.
    if (Status)
    {
      __builder.OpenElement(0, "div");
      // The outer div is captured as copyZone and handed to the picker as CopyZone. On the first
      // render the picker receives the default reference; it gets the real element on a later
      // render.
      __builder.AddElementReferenceCapture(1, __value => copyZone = __value);
      __builder.OpenComponent<PelremexModal>(2);
      __builder.AddComponentParameter(3, "Status", Status);
      __builder.AddComponentParameter(4, "OnChangeStatus", EventCallback.Factory.Create<bool>(this, ChangeStatus));
      __builder.AddComponentParameter(5, "Resizable", Resizable);
      __builder.AddComponentParameter(6, "Draggable", Draggable);
      __builder.AddComponentParameter(7, "Outline", Outline);
      // Outline controls both the modal's outline and the outline of its own buttons.
      __builder.AddComponentParameter(8, "OutlineButton", Outline);
      __builder.AddComponentParameter(9, "Title", Title ?? PelremexText.UploadTitle);
      __builder.AddComponentParameter(10, "TextClose", TextClose);
      __builder.AddAttribute(11, "ChildContent", (RenderFragment)(__builder2 =>
      {
        __builder2.OpenComponent<LoadOverlay>(12);
        // Shows the overlay while load is true, which is only during SaveItem.
        __builder2.AddComponentParameter(13, "Status", load);
        __builder2.AddComponentParameter(14, "Icon", IconLoad);
        __builder2.CloseComponent();
        __builder2.AddMarkupContent(15, "\n                ");
        __builder2.OpenComponent<PelremexUploadFileEmbedded>(16);
        __builder2.AddComponentParameter(17, "MaxFileSize", MaxFileSize);
        __builder2.AddComponentParameter(18, "TypeStorage", TypeStorage);
        __builder2.AddComponentParameter(19, "MaxNumberOfFiles", MaxNumberOfFiles);
        __builder2.AddComponentParameter(20, "MultipleFile", MultipleFile);
        __builder2.AddComponentParameter(21, "SupportedExtensions", SupportedExtensions);
        __builder2.AddComponentParameter(22, "TextBrowse", TextBrowse);
        __builder2.AddComponentParameter(23, "TextErrorFileTooBig", TextErrorFileTooBig);
        __builder2.AddComponentParameter(24, "TextErrorMaximumNumberFilesAccepted", TextErrorMaximumNumberFilesAccepted);
        __builder2.AddComponentParameter(25, "TextErrorWrongFileExtension", TextErrorWrongFileExtension);
        __builder2.AddComponentParameter(26, "TextFileName", TextFileName);
        __builder2.AddComponentParameter(27, "TextFileSize", TextFileSize);
        // The picker sends its whole current selection each time, not only the files just added.
        __builder2.AddComponentParameter(28, "OnChange", EventCallback.Factory.Create<List<IBrowserFile>>(this, OnChangeFiles));
        __builder2.AddComponentParameter(29, "IconLoad", IconLoad);
        __builder2.AddComponentParameter(30, "CopyZone", (ElementReference?)copyZone);
        __builder2.CloseComponent();
      }
      ));
      __builder.AddAttribute(31, "ButtonOption", (RenderFragment)(__builder2 =>
      {
        __builder2.OpenComponent<PelremexButton>(32);
        __builder2.AddComponentParameter(33, "Text", TextSave ?? PelremexText.Save);
        __builder2.AddComponentParameter(34, "Type", ButtonType.Button);
        __builder2.AddComponentParameter(35, "Outline", Outline);
        // Re-evaluated on every render, so it turns false as soon as the held list is emptied by a
        // new selection or by closing.
        __builder2.AddComponentParameter(36, "Status", files.Count > 0);
        __builder2.AddComponentParameter(37, "Style", PelremexStyle.PrimaryGradient);
        __builder2.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveItem));
        __builder2.CloseComponent();
      }
      ));
      __builder.CloseComponent();
      __builder.CloseElement();
    }
  }

  // Parameters
  [Parameter]
  public bool Status { get; set; }
  [Parameter]
  public bool Draggable { get; set; } = true;
  [Parameter]
  public bool Outline { get; set; }
  [Parameter]
  public bool Resizable { get; set; }
  [Parameter]
  public bool MultipleFile { get; set; } = true;
  /// <summary>
  /// Passed through unchanged to the picker. Its unit is defined by PelremexUploadFileEmbedded.
  /// </summary>
  [Parameter]
  public long MaxFileSize { get; set; } = 5;
  [Parameter]
  public TypeStorage TypeStorage { get; set; } = TypeStorage.MegaByte;
  [Parameter]
  public int MaxNumberOfFiles { get; set; } = 10;
  [Parameter]
  public List<string>? SupportedExtensions { get; set; }
  [Parameter]
  public EventCallback<bool> OnClose { get; set; }
  [Parameter]
  public EventCallback<List<IBrowserFile>> Save { get; set; }
  [Parameter]
  public string? Title { get; set; }
  [Parameter]
  public string? TextClose { get; set; }
  [Parameter]
  public string? TextSave { get; set; }
  [Parameter]
  public string? TextFileName { get; set; }
  [Parameter]
  public string? TextFileSize { get; set; }
  [Parameter]
  public string? TextBrowse { get; set; }
  [Parameter]
  public string? TextErrorMaximumNumberFilesAccepted { get; set; }
  [Parameter]
  public string? TextErrorWrongFileExtension { get; set; }
  [Parameter]
  public string? TextErrorFileTooBig { get; set; }
  [Parameter]
  public string? IconLoad { get; set; } = "pelremex-spin5";

  // Methods
  protected override void OnParametersSet()
  {
    // Closed, by the modal through OnClose or by the host, the held files go with the picker.
    if (!Status)
      files.Clear();
  }

  private void OnChangeFiles(List<IBrowserFile> newFiles)
  {
    // The new selection replaces the held files instead of adding to them. The list object itself
    // is kept, because the field is readonly.
    files.Clear();
    files.AddRange(newFiles);
  }

  private async Task SaveItem()
  {
    // A click with nothing selected does nothing and shows no notification.
    if (files.Count == 0)
    {
      return;
    }

    try
    {
      // Set before awaiting Save. If Save completes asynchronously, Blazor renders at that first
      // await, so the overlay appears while the host works.
      load = true;
      // The host receives the same list instance this component keeps. Later selections and
      // closing clear that list.
      await Save.InvokeAsync(files);
    }
    catch (Exception ex)
    {
      // Any exception from the host's handler becomes an error notification carrying its message.
      // The dialog stays open and the files stay held, so the user can retry.
      await jsI.Notification(PelremexNotification.NotificationError(ex.Message, "pelremex-warning", true, 5, false));
    }
    finally
    {
      // Cleared whether Save succeeded or threw; the render after the handler then hides the
      // overlay.
      load = false;
    }
  }

  private async Task ChangeStatus(bool newStatus)
  {
    // Assigning a parameter property only changes local state. The modal hides on the next render,
    // but if the parent later renders and still passes true, Status is set back and the dialog
    // reopens.
    Status = newStatus;
    // The host receives the new value, which lets it keep its own bound state in step.
    await OnClose.InvokeAsync(newStatus);
  }

  // Inyections
  [Inject]
  private NavigationManager navigationManager { get; set; } = default!;
  [Inject]
  private PelremexJSInterop jsI { get; set; } = default!;
  [Inject]
  private IJSRuntime js { get; set; } = default!;

  // Private Properties
  private readonly List<IBrowserFile> files = [];
  /// <summary>
  /// The only source for the overlay's Status; SaveItem alone changes it.
  /// </summary>
  private bool load = false;
  /// <summary>
  /// Filled by the element capture in BuildRenderTree and read only when building the picker's
  /// parameters.
  /// </summary>
  private ElementReference copyZone;
}
