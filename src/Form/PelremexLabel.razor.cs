/*
 * Renders a label whose for attribute and text come from a property of TItem, named either by the
 * For string or by a member lambda in ForExpression. OnParametersSet resolves that name and looks
 * for a DisplayAttribute on the public instance property, falling back to the property name
 * itself. Non-blank Text overrides that label, and ChildContent, when given, replaces the text
 * entirely.
 */
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Pelremex.Component.Basic.Form
{
    public class PelremexLabel<TItem> : ComponentBase
    {
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private PelremexJSInterop jsI { get; set; }
        [Inject] private IJSRuntime js { get; set; }

        [Parameter] public string For { get; set; } = string.Empty;
        [Parameter] public Expression<Func<TItem, object>>? ForExpression { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private string LabelText { get; set; } = string.Empty;
        private string ForTag
            => string.IsNullOrWhiteSpace(For)
                ? GetPropertyName(ForExpression) ?? string.Empty
                : For;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "for", ForTag);
            builder.AddAttribute(2, "class", "label-checkx-pelremex");

            if (ChildContent is not null)
                builder.AddContent(3, ChildContent);
            else
                builder.AddContent(4, LabelText);

            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // A non-blank For wins; otherwise the name is read from ForExpression, and an empty
            // name leaves the label empty unless Text is set.
            var forName = string.IsNullOrWhiteSpace(For)
                ? GetPropertyName(ForExpression) ?? string.Empty
                : For;

            LabelText = !string.IsNullOrWhiteSpace(Text) ? Text : GetDisplayName(forName);
        }

        /// <summary>
        /// Returns the name unchanged when the property doesn't exist or has no DisplayAttribute
        /// Name; for example, a property marked [Display(Name = "Full name")] yields Full name.
        /// </summary>
        private static string GetDisplayName(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                return string.Empty;

            var property = typeof(TItem).GetProperty(
                propertyName,
                BindingFlags.Public | BindingFlags.Instance);

            var display = property?.GetCustomAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>();

            return display?.Name ?? propertyName;
        }

        /// <summary>
        /// Handles x =&gt; x.Prop directly and, for value-type members, the conversion node that
        /// boxing to object wraps around the access, as in x =&gt; x.Age; other bodies, such as
        /// method calls, give null.
        /// </summary>
        private static string? GetPropertyName(Expression<Func<TItem, object>>? expression)
        {
            if (expression is null)
                return null;

            return expression.Body switch
            {
                MemberExpression member => member.Member.Name,
                UnaryExpression unary when unary.Operand is MemberExpression member => member.Member.Name,
                _ => null
            };
        }
    }
}
