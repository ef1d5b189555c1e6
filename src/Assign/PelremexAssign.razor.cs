/*
 * A dual-list picker that moves items between an unassigned and an assigned list, either one way
 * for the items selected on one side or both ways at once. Each item's identity is a string key
 * read by reflection from the PropertyUnique property, falling back to PropertyShow and then to
 * ToString. Search text filters each side into a separate copy; select-all and the per-side counts
 * work on those copies, while moves work on the parameter lists. After every move, selections are
 * cleared, filters are reapplied and OnChange receives both lists, with load set while it is
 * awaited.
 */
using Pelremex.Component.Basic.Load;
using Pelremex.JSInterop.Base;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Pelremex.Component.Basic.Assign
{
    public partial class PelremexAssign<TItem>
    {
        // ---------- ---------- ---------- ---------- ---------- ----------
        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        private PelremexJSInterop jsI { get; set; }
        [Inject]
        private IJSRuntime js { get; set; }

        // ---------- ---------- ---------- ---------- ---------- ----------
        private List<TItem> unAssignedSelected = new List<TItem>();
        /// <summary>
        /// Selections are compared by key string rather than by reference, so a different instance
        /// with the same key counts as already selected.
        /// </summary>
        private List<TItem> assignedSelected = new List<TItem>();
        // ---------- ---------- ---------- ---------- ---------- ----------
        [Parameter]
        public string Height { get; set; } = "300px";
        [Parameter]
        public string UnAssignedTitle { get; set; }
        [Parameter]
        public string PlaceholderInputSearch { get; set; }
        [Parameter]
        public string AssignedTitle { get; set; }
        [Parameter]
        public string BorderRadius { get; set; }
        [Parameter]
        public bool Outline { get; set; }
        /// <summary>
        /// Moves add to and remove from this list instance in place; they assign a new list only
        /// when it was null.
        /// </summary>
        [Parameter]
        public List<TItem> AssignedList { get; set; }
        [Parameter]
        public List<TItem> UnAssignedList { get; set; }
        [Parameter]
        public string PropertyShow { get; set; }
        /// <summary>
        /// Identity property for matching and moving items; if it is blank or no public property
        /// has that name, the PropertyShow property is used instead.
        /// </summary>
        [Parameter]
        public string PropertyUnique { get; set; }
        /// <summary>
        /// The tuple is always (unassigned, assigned), in that order.
        /// </summary>
        [Parameter]
        public EventCallback<(List<TItem>, List<TItem>)> OnChange { get; set; }
        // ---------- ---------- ---------- ---------- ---------- ----------
        private string outlineStyle;
        private bool load;
        // ---------- ---------- ---------- ---------- ---------- ----------
        protected override void OnInitialized()
        {
            // Read once at initialization, so a later change to Outline does not update the style.
            outlineStyle = Outline ? "outline-style" : null;
            // This runs before OnParametersSet has cached the property infos, which works because
            // both search strings are still empty and no key or display lookup happens yet.
            UpgradeBase();
        }
        protected override void OnParametersSet()
        {
            // Resolved again on every parameter update, so a changed PropertyShow or
            // PropertyUnique takes effect on the next lookup.
            propertyShowInfo = GetPropertyInfo(PropertyShow);
            propertyUniqueInfo = GetPropertyInfo(PropertyUnique);
        }
        #region SEARCH
        private string searchUnAssigned;
        private string searchAssigned;
        #endregion
        /// <summary>
        /// Gives keyboard activation: the action runs for Enter or Space, and every other key is
        /// ignored.
        /// </summary>
        private static async Task OnKey(KeyboardEventArgs e, Func<Task> action)
        {
            if (e.Key is "Enter" or " ")
                await action();
        }
        private static Task OnKey(KeyboardEventArgs e, Action action)
        {
            if (e.Key is "Enter" or " ")
                action();

            return Task.CompletedTask;
        }
        private async Task Save()
        {
            load = true;
            // The target-typed new builds the (unassigned, assigned) tuple from the current list
            // references.
            await OnChange.InvokeAsync(new(UnAssignedList, AssignedList));
            load = false;
        }
        /// <summary>
        /// The plain totals count the full lists, and the Search totals count the filtered copies
        /// that are shown.
        /// </summary>
        int unAssignedTotal;
        int assignedTotal;
        int unAssignedTotalSearch;
        int assignedTotalSearch;
        // ---------- ---------- ---------- ---------- ---------- ----------
        public void Refresh()
        {
            UpgradeBase();
        }
        private void UpgradeBase()
        {
            ResetSelections();
            ApplyFilters();
        }
        private void ResetSelections()
        {
            unAssignedSelected = new();
            assignedSelected = new();
            UpdateCenterButtons();
        }
        private void ApplyFilters()
        {
            SearchUnAssigned();
            SearchAssigned();
        }
        private void SelectedAllUnAssigned()
        {
            // Select-all works on the filtered copy, so items hidden by the current search are
            // never added.
            unAssignedSelected = ToggleSelectAll(
                cloneUnAssignedList, unAssignedSelected);

            UpdateTotals();
            UpdateCenterButtons();
        }
        private void SelectedAllAssigned()
        {
            assignedSelected = ToggleSelectAll(
                cloneAssignedList, assignedSelected);

            UpdateTotals();
            UpdateCenterButtons();
        }
        // ---------- ---------- ---------- ---------- ---------- ----------
        // CENTER
        // ---------- ---------- ---------- ---------- ---------- ----------
        private async Task Exchange()
        {
            // The false flags hold back the per-move reset and save so OnChange fires once. Both
            // moves use selections captured before either ran. Example: with A selected on the
            // left and X on the right, ToAssign adds A to the assigned list, ToUnAssign then moves
            // X out, and A stays because it was not in assignedSelected.
            await ToAssign(false);
            await ToUnAssign(false);

            ResetSelections();
            ApplyFilters();

            await Save();
        }
        private async Task ToAssign(bool update = true)
        {
            var result = MoveItems(
                unAssignedSelected,
                UnAssignedList,
                AssignedList);

            // Written back because MoveItems may return a new target list when AssignedList was
            // null.
            UnAssignedList = result.Item1;
            AssignedList = result.Item2;

            if (update)
            {
                ResetSelections();
                ApplyFilters();
                await Save();
            }
        }
        private async Task ToUnAssign(bool update = true)
        {
            var result = MoveItems(
                assignedSelected,
                AssignedList,
                UnAssignedList);

            AssignedList = result.Item1;
            UnAssignedList = result.Item2;

            if (update)
            {
                ResetSelections();
                ApplyFilters();
                await Save();
            }
        }
        private void UpdateCenterButtons()
        {
            // Class a is set when the unassigned side has a selection and class c when the
            // assigned side has one. Class b is set only when both are set, which matches Exchange
            // needing selections on both sides.
            cssA = unAssignedSelected?.Count > 0 ? "active-a" : null;
            cssC = assignedSelected?.Count > 0 ? "active-c" : null;
            cssB = !string.IsNullOrEmpty(cssA) && !string.IsNullOrEmpty(cssC) ? "active-b" : null;
        }
        // ---------- ---------- ---------- ---------- ---------- ----------
        // LIST UNASSIGNED
        // ---------- ---------- ---------- ---------- ---------- ----------
        private void SelectedUnAssigned(TItem item)
        {
            ToggleSelection(unAssignedSelected, item);
            UpdateCenterButtons();
        }
        // ---------- ---------- ---------- ---------- ---------- ----------
        // LIST ASSIGNED
        // ---------- ---------- ---------- ---------- ---------- ----------
        private void SelectedAssigned(TItem item)
        {
            ToggleSelection(assignedSelected, item);
            UpdateCenterButtons();
        }
        // ---------- ---------- ---------- ---------- ---------- ----------
        // UNASSIGNED
        // ---------- ---------- ---------- ---------- ---------- ----------
        private void SearchUnAssigned()
        {
            // A null source gives an empty copy, so the view always has a list to iterate.
            if (UnAssignedList == null)
            {
                cloneUnAssignedList = new();
                UpdateTotals();
                return;
            }

            if (!string.IsNullOrEmpty(searchUnAssigned))
            {
                // Case-insensitive substring match on display text; for example, "an" matches both
                // "Ana" and "JUAN".
                cloneUnAssignedList = UnAssignedList
                    .Where(x => GetDisplay(x)
                        .Contains(searchUnAssigned, StringComparison.OrdinalIgnoreCase))
                    .ToList();
            }
            else
            {
                // Copies the list so that later in-place moves on the source do not change what is
                // shown until the filters run again.
                cloneUnAssignedList = UnAssignedList.ToList();
            }

            UpdateTotals();
        }
        // ---------- ---------- ---------- ---------- ---------- ----------
        // ASSIGNED
        // ---------- ---------- ---------- ---------- ---------- ----------
        private void SearchAssigned()
        {
            if (AssignedList == null)
            {
                cloneAssignedList = new();
                UpdateTotals();
                return;
            }

            if (!string.IsNullOrEmpty(searchAssigned))
            {
                cloneAssignedList = AssignedList
                    .Where(x => GetDisplay(x)
                        .Contains(searchAssigned, StringComparison.OrdinalIgnoreCase))
                    .ToList();
            }
            else
            {
                cloneAssignedList = AssignedList.ToList();
            }

            UpdateTotals();
        }
        // ---------- ---------- ---------- ---------- ---------- ----------
        // UTILS
        // ---------- ---------- ---------- ---------- ---------- ----------
        private void UpdateTotals()
        {
            unAssignedTotal = UnAssignedList?.Count ?? 0;
            assignedTotal = AssignedList?.Count ?? 0;
            unAssignedTotalSearch = cloneUnAssignedList?.Count ?? 0;
            assignedTotalSearch = cloneAssignedList?.Count ?? 0;
        }
        private List<TItem> ToggleSelectAll(List<TItem> source, List<TItem> selected)
        {
            // With nothing to select from, the current selection is returned unchanged.
            if (source == null) return selected;

            // Everything visible already selected clears the selection; otherwise the visible items
            // become the selection. Example: 3 of 5 visible selected gives all 5; 5 of 5 gives none.
            // A new list is returned so toggling never touches the clone.
            return source.TrueForAll(x => IsSelected(selected, GetKey(x)))
                ? new List<TItem>()
                : new List<TItem>(source);
        }
        /// <summary>
        /// Changes the given list in place. If several selected items share a key, only the first
        /// one is removed.
        /// </summary>
        private void ToggleSelection(List<TItem> selected, TItem item)
        {
            var key = GetKey(item);
            // Example: selecting key "7" when it is absent adds the item; selecting "7" again
            // finds index 0 and removes it.
            var index = selected.FindIndex(x => GetKey(x) == key);

            if (index >= 0) selected.RemoveAt(index);
            else selected.Add(item);
        }
        private bool IsSelected(List<TItem> selected, string key)
            => selected.Exists(x => GetKey(x) == key);
        // ---------- ---------- ---------- ---------- ---------- ----------
        // MOVE
        // ---------- ---------- ---------- ---------- ---------- ----------
        private (List<TItem>, List<TItem>) MoveItems(
            List<TItem> selected,
            List<TItem> fromList,
            List<TItem> toList)
        {
            // An empty selection returns both inputs untouched, so a null target list stays null.
            if (selected.Count == 0)
                return (fromList, toList);

            toList ??= new();

            foreach (var item in selected)
            {
                toList.Add(item);
                var key = GetKey(item);
                // Removal is by key, not by reference, and takes only the first match; a second
                // item with the same key stays in the source list.
                fromList = RemoveByKey(fromList, key);
            }

            return (fromList, toList);
        }
        private List<TItem> RemoveByKey(List<TItem> list, string key)
        {
            // A null source passes through as null, so moving into an empty side never creates a
            // source list.
            if (list == null) return null;

            var index = list.FindIndex(x => GetKey(x) == key);
            if (index >= 0)
                list.RemoveAt(index);

            return list;
        }
        private string GetKey(TItem item)
        {
            // PropertyUnique wins when it resolved; otherwise the display property acts as the
            // key, so two items with equal display text are treated as one.
            return GetValue(item, propertyUniqueInfo ?? propertyShowInfo);
        }
        private string GetDisplay(TItem item)
        {
            return GetValue(item, propertyShowInfo);
        }
        private string GetValue(TItem item, PropertyInfo propertyInfo)
        {
            // Every null item maps to the empty string, so all null items share one key and one
            // display value.
            if (item == null)
                return "";

            // With no resolved property, the item's own ToString provides both the key and the
            // display text.
            if (propertyInfo == null)
                return item.ToString() ?? "";

            var value = propertyInfo.GetValue(item);
            return value?.ToString() ?? "";
        }
        private static PropertyInfo GetPropertyInfo(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                return null;

            // Returns null for a name with no public property, which sends GetValue to the
            // ToString fallback.
            return typeof(TItem).GetProperty(propertyName);
        }
        // ---------- ---------- ---------- ---------- ---------- ----------
        string cssA;
        string cssB;
        string cssC;
        // ---------- ---------- ---------- ---------- ---------- ----------
        // UTILS
        // ---------- ---------- ---------- ---------- ---------- ----------
        List<TItem> cloneAssignedList;
        /// <summary>
        /// Only these filtered copies are shown and used for select-all; the parameter lists remain
        /// the source of truth for moves.
        /// </summary>
        List<TItem> cloneUnAssignedList;
        // ---------- ---------- ---------- ---------- ---------- ----------
        // CACHE REFLECTION
        // ---------- ---------- ---------- ---------- ---------- ----------
        private PropertyInfo propertyShowInfo;
        /// <summary>
        /// Cached in OnParametersSet so that reflection lookups by name do not repeat for every
        /// item comparison.
        /// </summary>
        private PropertyInfo propertyUniqueInfo;
    }
}
