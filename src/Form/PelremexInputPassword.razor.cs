/*
 * Renders a password input inside PelremexContentInput whose icon toggles between masked and
 * visible text, binding through InputBase so EditForm validation and its CSS classes apply. The
 * ShowPassword parameter sets the visibility and resets it only when the parent changes it; icon
 * clicks flip a local flag in between.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Globalization;

namespace Pelremex.Component.Basic.Form
{
    public class PelremexInputPassword : InputBase<string>
    {
        private bool showPassword;
        /// <summary>
        /// Nullable so the first OnParametersSet always applies ShowPassword, and re-renders with
        /// an unchanged parameter don't undo an icon toggle.
        /// </summary>
        private bool? appliedShowPassword;

        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private PelremexJSInterop jsI { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public bool Autocomplete { get; set; } = true;
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public bool ShowPassword { get; set; }
        [Parameter] public bool HasShadow { get; set; } = true;
        [Parameter] public bool FocusRing { get; set; } = true;
        [Parameter] public string? IconAriaLabel { get; set; }
        private string InputType => showPassword ? "text" : "password";
        private string Icon => showPassword ? "pelremex-lock-open-alt":"pelremex-lock-1";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PelremexContentInput>(0);
            builder.AddComponentParameter(1, "Icon", Icon);
            builder.AddComponentParameter(2, "OnClickIcon", EventCallback.Factory.Create(this, ChangeInputType));
            builder.AddComponentParameter(3, "HasShadow", HasShadow);
            builder.AddComponentParameter(4, "FocusRing", FocusRing);
            builder.AddComponentParameter(5, "IconAriaLabel", IconAriaLabel ?? PelremexText.ShowHidePassword);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(7, "input");
                content.AddMultipleAttributes(8, AdditionalAttributes);
                // A null value omits the attribute, so Autocomplete true leaves browser defaults;
                // false sends new-password.
                content.AddAttribute(9, "autocomplete", Autocomplete ? null : "new-password");
                content.AddAttribute(10, "type", InputType);
                content.AddAttribute(11, "id", Id);
                // CssClass comes from InputBase and adds the field's validation state classes.
                content.AddAttribute(12, "class", Class + " " + CssClass + " padding-password");
                content.AddAttribute(13, "placeholder", Placeholder);
                content.AddAttribute(14, "value", BindConverter.FormatValue(CurrentValue, (CultureInfo?)null));
                // The binder assigns CurrentValue on change, which goes through InputBase's
                // parsing and notifies the EditContext; SetUpdatesAttributeName tells the renderer
                // this event updates the value attribute.
                content.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(
                    this,
                    value => CurrentValue = value,
                    CurrentValue,
                    (CultureInfo?)null));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            if (appliedShowPassword != ShowPassword)
            {
                appliedShowPassword = ShowPassword;
                showPassword = ShowPassword;
            }
        }

        private void ChangeInputType()
        {
            showPassword = !showPassword;
        }

        /// <summary>
        /// Every string is accepted and null becomes empty, so this input never reports a parse
        /// error.
        /// </summary>
        protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
        {
            result = value ?? string.Empty;
            validationErrorMessage = null;
            return true;
        }
    }
}
