using Pelremex.Component.Basic.Load;
using Pelremex.Entities.Basic.Enums;
using Pelremex.Entities.Basic.Static.Extensions;
using Pelremex.Entities.Basic.Static.Notification;
using Pelremex.Entities.Basic.Utility;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.IO;

namespace Pelremex.Component.Basic.UploadFile
{
    /// <summary>
    /// Upload area that keeps the accepted files in an internal list and reports a new copy of that
    /// list through OnChange after every add or remove. The paste listener registered on first
    /// render is released in DisposeAsync.
    /// </summary>
    public class PelremexUploadFileEmbedded : ComponentBase, IAsyncDisposable
    {
        #region injects
        [Inject] private NavigationManager navigationManager { get; set; } = null!;
        [Inject] private PelremexJSInterop jsI { get; set; } = null!;
        [Inject] private IJSRuntime js { get; set; } = null!;
        #endregion

        #region parameters

        /// <summary>
        /// Unique per instance so the label's "for" points at this instance's input even when
        /// several uploaders share a page.
        /// </summary>
        private readonly string inputId = $"aui-file-{Guid.NewGuid():N}";

        /// <summary>
        /// Ícone apresentado no carregamento 
        /// </summary>
        [Parameter] public string IconLoad { get; set; } = "pelremex-spin5";

        /// <summary>
        /// Each entry pairs a file (Value) with its preview as a data URL (Name). An empty Name
        /// means the file has no preview.
        /// </summary>
        private readonly List<SelectList<IBrowserFile>> files = [];

        /// <summary>
        /// Permitir o envio de multiplos arquivos
        /// - Padrão true
        /// </summary>
        [Parameter] public bool MultipleFile { get; set; } = true;

        /// <summary>
        /// Tamanho máximo aceito para os arquivos
        /// - Padrão 5Mb
        /// </summary>
        [Parameter] public long MaxFileSize { get; set; } = 5;

        /// <summary>
        /// Tipo tamanho do valor MaxFileSize
        /// - Padrão MB
        /// </summary>
        [Parameter] public TypeStorage TypeStorage { get; set; } = TypeStorage.MegaByte;

        /// <summary>
        /// Extensões de arquivos suportadas, exemplo: [".pdf", ".jpg", ".jpeg", ".png", ".webp"]
        /// </summary>
        [Parameter] public List<string>? SupportedExtensions { get; set; }

        /// <summary>
        /// Numero maximo de arquivos a ser enviado de uma unica vez 
        /// - Padrão 10
        /// </summary>
        [Parameter] public int MaxNumberOfFiles { get; set; } = 10;

        /// <summary>
        /// Evento chamado para retorna os arquivos selecionados pelo usuário
        /// </summary>
        [Parameter] public EventCallback<List<IBrowserFile>> OnChange { get; set; }

        /// <summary>
        /// Texto a ser apresentado ao selecionar um arquivo
        /// </summary>
        [Parameter] public string? TextBrowse { get; set; }

        /// <summary>
        /// Texto a ser apresentado no nome do arquivo
        /// </summary>
        [Parameter] public string? TextFileName { get; set; }

        /// <summary>
        /// Texto a ser apresentado no tamanho do arquivo
        /// </summary>
        [Parameter] public string? TextFileSize { get; set; }

        /// <summary>
        /// Texto a ser apresentado ao passar da quantidade máxima de arquivos
        /// </summary>
        [Parameter] public string? TextErrorMaximumNumberFilesAccepted { get; set; }

        /// <summary>
        /// Texto a ser apresentado quando o arquivo não é aceito
        /// </summary>
        [Parameter] public string? TextErrorWrongFileExtension { get; set; }

        /// <summary>
        /// Texto a ser apresentado ao passar do peso máximo do arquivo
        /// </summary>
        [Parameter] public string? TextErrorFileTooBig { get; set; }

        /// <summary>
        /// Elemento no qual o usuário poderá utilizar Ctrl + V para colar qualquer tipo de arquivo e envia-lo
        /// - Caso esse Elemento esteja null utilizara o elemento principal do componente, caso contrario utilizara o elemento passado por parâmetro
        /// </summary>
        [Parameter] public ElementReference? CopyZone { get; set; }
        #endregion

        #region tags
        ElementReference copyZone;
        #endregion

        #region Blazor Methods

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "b-go1zuzpyfi");
            // Focusable from script only, so the focus call below can reach it.
            __builder.AddAttribute(84, "tabindex", "-1");
            // Captures the outer div as the default paste target, used when CopyZone is not
            // supplied.
            __builder.AddElementReferenceCapture(2, __value => { copyZone = __value; });
            __builder.OpenComponent<LoadOverlay>(3);
            __builder.AddComponentParameter(4, "Status", load);
            __builder.AddComponentParameter(5, "Icon", IconLoad);
            __builder.CloseComponent();
            __builder.AddMarkupContent(6, "\n    ");
            __builder.OpenElement(7, "div");
            // Lets the drop area take keyboard focus.
            __builder.AddAttribute(8, "tabindex", "1");
            __builder.AddAttribute(9, "class", "cont-upload-doc" + (isHovering ? " hover" : string.Empty));
            __builder.AddAttribute(10, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, OnDragEnter));
            __builder.AddAttribute(11, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, OnDragLeave));
            __builder.AddAttribute(12, "ondragover", EventCallback.Factory.Create<DragEventArgs>(this, OnDragOver));
            __builder.AddAttribute(85, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, OnDragLeave));
            // Browsers refuse a drop unless dragover's default action is cancelled.
            __builder.AddEventPreventDefaultAttribute(13, "ondragover", true);
            __builder.AddAttribute(14, "b-go1zuzpyfi");
            __builder.OpenElement(15, "label");
            __builder.AddAttribute(16, "for", inputId);
            __builder.AddAttribute(17, "class", "label-file");
            __builder.AddAttribute(18, "b-go1zuzpyfi");
            __builder.AddMarkupContent(19, "<i class=\"pelremex-export\" aria-hidden=\"true\" b-go1zuzpyfi></i>\n            <br b-go1zuzpyfi>\n            ");
            __builder.AddContent(20, TextBrowse ?? PelremexText.UploadBrowse);
            __builder.CloseElement();

            // The two branches differ only in "multiple". Their sequence numbers differ, so
            // changing MultipleFile makes Blazor build a new InputFile instead of updating the old
            // one.
            if (MultipleFile)
            {
                __builder.OpenComponent<InputFile>(21);
                __builder.AddComponentParameter(22, "multiple", true);
                __builder.AddComponentParameter(23, "id", inputId);
                __builder.AddComponentParameter(24, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, DetectedChange));
                __builder.AddComponentParameter(25, "accept", GetSupportedExtensions());
                __builder.AddComponentParameter(26, "aria-label", TextBrowse ?? PelremexText.UploadBrowse);
                __builder.AddComponentReferenceCapture(27, __value => { inputFile = (InputFile)__value; });
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<InputFile>(28);
                __builder.AddComponentParameter(29, "id", inputId);
                __builder.AddComponentParameter(30, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, DetectedChange));
                __builder.AddComponentParameter(31, "accept", GetSupportedExtensions());
                __builder.AddComponentParameter(32, "aria-label", TextBrowse ?? PelremexText.UploadBrowse);
                __builder.AddComponentReferenceCapture(33, __value => { inputFile = (InputFile)__value; });
                __builder.CloseComponent();
            }

            __builder.CloseElement();

            if (files.Count > 0)
            {
                __builder.OpenElement(34, "div");
                __builder.AddAttribute(35, "class", "component-cont-info-file");
                __builder.AddAttribute(36, "b-go1zuzpyfi");

                // The count badge appears only when more than one file is listed.
                if (files.Count > 1)
                {
                    __builder.OpenElement(37, "span");
                    __builder.AddAttribute(38, "class", "cont-total-info-files");
                    __builder.AddAttribute(39, "b-go1zuzpyfi");
                    __builder.AddContent(40, files.Count);
                    __builder.CloseElement();
                }

                foreach (var itemFile in files)
                {
                    __builder.OpenElement(41, "div");
                    __builder.AddAttribute(42, "class", "info-file");
                    __builder.AddAttribute(43, "b-go1zuzpyfi");
                    __builder.OpenElement(44, "div");
                    __builder.AddAttribute(45, "class", "icon-img-file");
                    __builder.AddAttribute(46, "b-go1zuzpyfi");

                    // Name holds the thumbnail data URL, so an empty Name falls back to the
                    // generic document icon.
                    if (!string.IsNullOrEmpty(itemFile.Name))
                    {
                        __builder.OpenElement(47, "img");
                        __builder.AddAttribute(48, "src", itemFile.Name);
                        __builder.AddAttribute(49, "alt", itemFile.Value.Name);
                        __builder.AddAttribute(50, "b-go1zuzpyfi");
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.AddMarkupContent(51, "<i class=\"pelremex-doc-inv\" aria-hidden=\"true\" b-go1zuzpyfi></i>");
                    }

                    __builder.CloseElement();
                    __builder.AddMarkupContent(52, "\n\n                    ");
                    __builder.OpenElement(53, "div");
                    __builder.AddAttribute(54, "class", "cont-info-file");
                    __builder.AddAttribute(55, "b-go1zuzpyfi");
                    __builder.OpenElement(56, "div");
                    __builder.AddAttribute(57, "class", "aui-text-info-file");
                    __builder.AddAttribute(58, "b-go1zuzpyfi");
                    __builder.OpenElement(59, "b");
                    __builder.AddAttribute(60, "b-go1zuzpyfi");
                    __builder.AddContent(61, TextFileSize ?? PelremexText.FileSize);
                    __builder.AddContent(62, ": ");
                    __builder.CloseElement();
                    __builder.AddContent(63, " ");
                    __builder.AddContent(64, itemFile.Value.Size.ToFileSize(1));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(65, "\n                        ");
                    __builder.OpenElement(66, "div");
                    __builder.AddAttribute(67, "class", "aui-text-info-file");
                    __builder.AddAttribute(68, "b-go1zuzpyfi");
                    __builder.OpenElement(69, "b");
                    __builder.AddAttribute(70, "b-go1zuzpyfi");
                    __builder.AddContent(71, TextFileName ?? PelremexText.FileName);
                    __builder.AddContent(72, ": ");
                    __builder.CloseElement();
                    __builder.AddContent(73, " ");
                    __builder.AddContent(74, itemFile.Value.Name);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(75, "\n\n                    ");
                    __builder.OpenElement(76, "button");
                    __builder.AddAttribute(77, "type", "button");
                    __builder.AddAttribute(78, "class", "aui-reset-button cont-trash-info-file");
                    __builder.AddAttribute(79, "aria-label", PelremexText.RemoveFile);
                    __builder.AddAttribute(80, "title", PelremexText.RemoveFile);
                    // Each button's lambda captures its own itemFile, because a foreach variable
                    // is fresh on every iteration.
                    __builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveItemFile(itemFile)));
                    __builder.AddAttribute(82, "b-go1zuzpyfi");
                    __builder.AddMarkupContent(83, "<i class=\"pelremex-trash-empty\" aria-hidden=\"true\" b-go1zuzpyfi></i>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                __builder.CloseElement();
            }

            __builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender is false)
                return;

            // A CopyZone parameter wins over the component's own div. This runs only on the first
            // render, so a CopyZone supplied later is not used.
            ElementReference target = CopyZone ?? copyZone;
            // The reference is kept so DisposeAsync can release the paste listener.
            _filePasteFunctionReference = await jsI.GetPasteFunctionReference(inputFile, target);
            // Focus goes to the paste target so Ctrl+V works without clicking first.
            await target.FocusAsync();
        }

        /// <summary>
        /// Evento ligado assim que o usuário seleciona um item
        /// </summary>
        /// <param name="e">Argumentos</param>
        private async Task DetectedChange(InputFileChangeEventArgs e)
        {
            // Shows the LoadOverlay spinner while files are processed. The finally block clears it
            // on every early return and on exceptions.
            load = true;
            try
            {
                IReadOnlyList<IBrowserFile> arquivo;

                try
                {
                    // GetMultipleFiles throws when more files than the limit are chosen at once.
                    // That case gets the same warning as the combined-count check below.
                    arquivo = e.GetMultipleFiles(MaxNumberOfFiles);
                }
                catch
                {
                    await jsI.Notification(PelremexNotification.NotificationError(TextErrorMaximumNumberFilesAccepted ?? PelremexText.ErrorMaxFiles, "pelremex-warning", true, 5));
                    return;
                }

                // New files are counted together with files already kept, and the whole batch is
                // rejected. For example, 7 kept plus 4 chosen with a limit of 10 gives 11, so none
                // of the 4 are added. In single-file mode the kept file is replaced, so it does not
                // count.
                if (arquivo.Count + (MultipleFile ? files.Count : 0) > MaxNumberOfFiles)
                {
                    await jsI.Notification(PelremexNotification.NotificationError(TextErrorMaximumNumberFilesAccepted ?? PelremexText.ErrorMaxFiles, "pelremex-warning", true, 5));
                    return;
                }

                // An empty selection ends here without calling OnChange.
                if (arquivo.Count == 0)
                    return;

                // Converted once per batch so every file is compared in bytes.
                long maxBytes = MaxFileSize.ToBytes(TypeStorage);

                bool changed = false;

                foreach (var file in arquivo)
                {
                    // The extension is checked before the size, so a file of the wrong type gets
                    // only the extension warning. Each rejected file gets its own warning, and the
                    // loop goes on with the rest.
                    if (file.Name.IsAllowedExtension(SupportedExtensions) is false)
                    {
                        await jsI.Notification(PelremexNotification.NotificationError($"{file.Name}\n{TextErrorWrongFileExtension ?? PelremexText.ErrorExtension}",
                            "pelremex-warning", true, 5));
                        continue;
                    }

                    // A file exactly maxBytes long is accepted. Only a strictly larger file is
                    // rejected.
                    if (maxBytes < file.Size)
                    {
                        await jsI.Notification(PelremexNotification.NotificationError($"{file.Name}\n{TextErrorFileTooBig ?? PelremexText.ErrorTooBig}",
                             "pelremex-warning", true, 5));
                        continue;
                    }

                    // Files that are not images get an empty Name and show the generic icon.
                    var item = new SelectList<IBrowserFile>()
                    {
                        Value = file,
                        Name = IsImageFile(file.Name) ? await GetIMGToBase64(file) : string.Empty
                    };

                    // In single-file mode the previous file is replaced only once a valid file
                    // arrives, so a rejected pick leaves the old one in place.
                    if (MultipleFile is false)
                        files.Clear();

                    files.Add(item);
                    changed = true;

                    // In single-file mode only the first accepted file of the batch is kept.
                    if (MultipleFile is false)
                        break;
                }

                // OnChange runs only if at least one file was accepted. The spread builds a new
                // list, so the parent cannot change the internal one.
                if (changed)
                    await OnChange.InvokeAsync([.. files.Select(x => x.Value)]);
            }
            finally
            {
                load = false;
            }
        }

        /// <summary>
        /// Metodo chamado quando o usuario clica no botão de lixeira
        /// </summary>
        /// <param name="itemRemove">Item que sera removido</param>
        private async Task RemoveItemFile(SelectList<IBrowserFile> itemRemove)
        {
            // If the item is no longer in the list, the parent is not notified again.
            if (!files.Remove(itemRemove))
                return;

            load = true;
            try
            {
                await OnChange.InvokeAsync([.. files.Select(x => x.Value)]);
            }
            finally
            {
                load = false;
            }
        }

        /// <summary>
        /// Gera uma thumbnail para exibição de arquivos de imagem.
        /// </summary>
        /// <param name="file">Arquivo</param>
        /// <returns>IMG da imagem</returns>
        private async Task<string> GetIMGToBase64(IBrowserFile file)
        {
            try
            {
                // Asks for a PNG no larger than ThumbnailSize on either side.
                var request = file.RequestImageFileAsync("image/png", ThumbnailSize, ThumbnailSize).AsTask();
                // The thumbnail is abandoned after 5 seconds. The file is still kept but shows the
                // generic icon.
                var result = await Task.WhenAny(request, Task.Delay(TimeSpan.FromSeconds(5)));

                if (result != request)
                    return string.Empty;

                var imgFile = await request;
                // The read limit is 524288 bytes (512 × 1024). A larger thumbnail throws and ends
                // in the catch below.
                await using var stream = imgFile.OpenReadStream(524288);
                using var ms = new MemoryStream();
                await stream.CopyToAsync(ms);

                // The data URL is used directly as the img src.
                return $"data:image/png;base64,{Convert.ToBase64String(ms.ToArray())}";
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Verifica se o arquivo é de imagem.
        /// </summary>
        /// <param name="fileName">Nome do arquivo.</param>
        /// <returns>True se for imagem, caso contrário False.</returns>
        private bool IsImageFile(string fileName)
        {
            string[] imageExtensions = [".jpg", ".jpeg", ".png", ".gif", ".svg", ".webp", ".bmp"];
            var extension = Path.GetExtension(fileName);
            // The comparison ignores case, so "PHOTO.JPG" counts as an image. A name with no
            // extension is never an image.
            return !string.IsNullOrEmpty(extension) && Array.Exists(imageExtensions, ext => ext.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Exibe as extensões suportadas.
        /// </summary>
        /// <returns>String com as extensões permitidas</returns>
        private string GetSupportedExtensions()
            => SupportedExtensions?.JoinText(", ") ?? string.Empty;

        /// <summary>
        /// Atualiza o estado para indicar que um arquivo foi arrastado para a área de upload.
        /// </summary>
        private void OnDragEnter(DragEventArgs e) => isHovering = true;

        /// <summary>
        /// Mantém o estado de hover enquanto o arquivo é arrastado sobre a área.
        /// </summary>
        private void OnDragOver(DragEventArgs e) => isHovering = true;

        /// <summary>
        /// Retorna o estado de hover ao arquivo ser arrastado para fora da área ou solto nela.
        /// </summary>
        private void OnDragLeave(DragEventArgs e) => isHovering = false;

        public async ValueTask DisposeAsync()
        {
            // The reference stays null if the first render never finished.
            if (_filePasteFunctionReference is not null)
            {
                // The JS object's "dispose" must run before the reference is released, because it
                // cannot be called afterwards.
                await _filePasteFunctionReference.InvokeVoidAsync("dispose");
                await _filePasteFunctionReference.DisposeAsync();
            }
        }
        #endregion
        private bool load;
        private bool isHovering;
        /// <summary>
        /// Width and height limit, in pixels, of the image previews.
        /// </summary>
        private const int ThumbnailSize = 96;
        private InputFile? inputFile;
        private IJSObjectReference? _filePasteFunctionReference;

    }
}
