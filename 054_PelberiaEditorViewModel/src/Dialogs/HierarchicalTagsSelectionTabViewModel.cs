/*
 * Presents each visible tag category that has no generic item type as a selectable hierarchy, and
 * keeps ResultTagDefinitions in step with whatever is checked in those hierarchies. The
 * constructor builds the hierarchies from clones of the category models and subscribes to each
 * hierarchy's SelectionChanged. It then marks the tags that match the caller's pre-selected
 * definitions and carries over their trimmed editable subtags. Each selection change rebuilds that
 * hierarchy's share of the result list and re-subscribes to subtag edits, which are forwarded as
 * ResultEditableSubtagChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Client.Media.Core;
using Pelberia.Editor.Mvvm;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class HierarchicalTagsSelectionTabViewModel : ReactiveUI.ReactiveObject,
        ISelectionTabViewModel,
        System.IDisposable
    {
        private TagHierarchyViewModel? _selectedHierarchy;

        public Pelberia.Client.Controls.Tagging.ViewModels.TagHierarchyViewModel? SelectedHierarchy { get => this._selectedHierarchy; set => this.RaiseAndSetIfChanged(ref this._selectedHierarchy, value); }

        // Fired when any editable subtag on any selected (displayed) item changes.
        // The dialog subscribes to know the result has changed.
        public event EventHandler<EventArgs>? ResultEditableSubtagChanged;

        public HierarchicalTagsSelectionTabViewModel(
            TagHierarchyContainerViewModel tagHierarchyContainer,
            IMvvmManager mvvmManager,
            TagDefinitionViewModel[] selectedTags)
        {
            // Only categories whose model has no GenericItemType and is visible become hierarchies
            // in this tab; categories with a GenericItemType are left out.
            AvailableTagHierarchies = TagHierarchyViewModel.CreateFromModels(
                tagHierarchyContainer.TagCategories
                    .Where(tc => tc.Model.GenericItemType == null
                                 && tc.Model.IsVisible)
                    .Select(tc => tc.Model.Clone())).ToArray();

            ResultTagDefinitions = new ObservableCollection<TagDefinitionViewModel>();

            // Handlers are attached before the pre-selection loop, so any SelectionChanged raised
            // by setting IsSelected there already fills ResultTagDefinitions.
            foreach (var tag in AvailableTagHierarchies)
            {
                tag.SelectionChanged += TagHierarchy_SelectionChanged;
            }

            // Build a comparer-friendly lookup of available tags so we can match
            // pre-existing selections (which carry their own EditableSubTag values)
            // back to the tag definitions in the available tree.
            var availableTags = AvailableTagHierarchies.SelectMany(th => th.AllTags).ToList();

            foreach (var pre in selectedTags)
            {
                // The comparison ignores the editable subtag, so match a copy without one
                // against the tags in the available tree used by the UI.
                TagDefinitionViewModel unEditedTagDefinition = new TagDefinitionViewModel(pre)
                {
                    EditableSubTag = null,
                };
                // FirstOrDefault selects only the first equal tag. A pre-selected definition with
                // no equal tag in the available tree is dropped without any error.
                var match = availableTags.FirstOrDefault(t =>
                    TagDefinitionOutputEqualityComparer.Instance.Equals(t, unEditedTagDefinition));

                if (match != null)
                {
                    match.IsSelected = true;
                    // Trailing whitespace is cut, so "Floor 2  " becomes "Floor 2". A null, empty
                    // or whitespace-only subtag leaves the matched tag's own EditableSubTag as it
                    // was.
                    var editedSubtag = pre.EditableSubTag?.TrimEnd();
                    if (!string.IsNullOrWhiteSpace(editedSubtag))
                    {
                        match.EditableSubTag = editedSubtag;
                    }
                }
            }

            this.SelectedHierarchy = this.AvailableTagHierarchies.FirstOrDefault();
            this.RemoveFromResultCommand = mvvmManager.CreateCommand<object>(this.DoRemoveFromResult);
        }

        /// <summary>
        /// Invoked by RemoveFromResultCommand with a result item as the parameter; the cast throws
        /// InvalidCastException for any other object type. The subtag is cleared before
        /// deselecting, so the tag carries no stale edit if it is checked again.
        /// </summary>
        private void DoRemoveFromResult(object obj)
        {
            var def = (TagDefinitionViewModel) obj;
            def.EditableSubTag = null;
            def.IsSelected = false;
            this.ResultTagDefinitions.Remove(def);
            // ResultItemsCount is computed from the collection's Count, so its change has to be
            // raised by hand after every add or remove.
            this.RaisePropertyChanged(nameof(this.ResultItemsCount));
        }

        /// <summary>
        /// Rebuilds only the part of the result list that belongs to the sending hierarchy, matched
        /// by comparing Model.HierarchyId with the hierarchy's Model.Id. Entries from other
        /// hierarchies stay in place.
        /// </summary>
        private void TagHierarchy_SelectionChanged(object sender, EventArgs args)
        {
            var hierarhcy = (TagHierarchyViewModel)sender;
            // ToList takes a snapshot because entries are removed from ResultTagDefinitions inside
            // the loop. Unsubscribing each entry first keeps the re-add below from attaching the
            // handler twice.
            foreach (var td in ResultTagDefinitions.Where(td => td.Model.HierarchyId == hierarhcy.Model.Id).ToList())
            {
                td.EditableSubtagChanged -= TagDefnition_EditableSubtagChanged;
                ResultTagDefinitions.Remove(td);
                // Tags that are still selected keep their edited subtag, since they are added back
                // in the next loop; only deselected tags lose it.
                if (!td.IsSelected)
                {
                    td.EditableSubTag = null;
                }
            }

            // Selected tags are appended in AllTags order, so this hierarchy's entries move to the
            // end of the result list after every change.
            foreach (var td in hierarhcy.AllTags.Where(t => t.IsSelected))
            {
                ResultTagDefinitions.Add(td);
                td.EditableSubtagChanged += TagDefnition_EditableSubtagChanged;
            }

            this.RaisePropertyChanged(nameof(ResultItemsCount));
        }

        private void TagDefnition_EditableSubtagChanged(object? sender, EditableSubtagChangedEventArgs e)
        {
            // Bubble up to the harness/dialog so it can re-evaluate the Accept button.
            ResultEditableSubtagChanged?.Invoke(this, EventArgs.Empty);
        }

        public string PluralName { get { return this.SingularName; } }

        public string SingularName { get { return "Synergy Site"; }  }

        public string PluralGroupName { get { return "Tags"; } }

        public string SingularGroupName { get { return "Tag"; } }

        public string? IconResourceName { get { return null; } }

        public int ResultItemsCount { get { return this.ResultTagDefinitions.Count; } }

        public Pelberia.Client.Controls.Tagging.ViewModels.TagHierarchyViewModel[] AvailableTagHierarchies { get; }

        public ObservableCollection<TagDefinitionViewModel> ResultTagDefinitions { get; }

        public IEnumerable<object> Results { get { return this.ResultTagDefinitions; } }

        public Pelberia.Editor.Mvvm.IDelegateCommand<object> RemoveFromResultCommand { get; }
        public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AddNewItemCommand { get; }

        public bool IsInitializing { get; set; }

        public async Task Initialize()
        {

        }

        public bool CanAddNewItems { get { return false; } }

        /// <summary>
        /// Returns null for any item that is not a TagDefinitionViewModel.
        /// </summary>
        public string GetDisplayText(object item)
        {
            return (item as TagDefinitionViewModel)?.Name;
        }

        public bool GetIsSelected(object item)
        {
            var td = item as TagDefinitionViewModel;
            return td?.IsSelected ?? false;
        }

        public object[] GetResult()
        {
            // Return the displayed items as they are. If the user edited a sub-tag in
            // this tab the value is already on the TagDefinitionViewModel.
            return ResultTagDefinitions.ToArray<object>();
        }

        public void Dispose()
        {
            this.AvailableTagHierarchies.ForEach(th => th.SelectionChanged -= TagHierarchy_SelectionChanged);
            this.ResultTagDefinitions.ForEach(td => td.EditableSubtagChanged -= TagDefnition_EditableSubtagChanged);
        }

        /// <summary>
        /// One group is created per distinct Category, in order of first appearance in the result
        /// list, named after the category and with no icon. For example, three tags in two
        /// categories give two groups.
        /// </summary>
        public SelectionTabResultGroup[] GetResultGroups()
        {
            var resultGroups = new List<SelectionTabResultGroup>();
            foreach (var resultGroup in ResultTagDefinitions.GroupBy(td => td.Category))
            {
                resultGroups.Add(new HierarchyTagsResultGroup(this, resultGroup.Key.Name, null, resultGroup));
            }

            return resultGroups.ToArray();
        }
    }

    /// <summary>
    /// Result group for one category of the hierarchical tab. The grouped tags go to the base class
    /// as results with an empty second sequence, while SelectedItems starts empty.
    /// </summary>
    class HierarchyTagsResultGroup : SelectionTabResultGroup
    {
        public ObservableCollection<TagDefinitionViewModel> SelectedItems { get; }

        public override IEnumerable<object> SelectedResults => SelectedItems;

        public HierarchyTagsResultGroup(
            ISelectionTabViewModel tab, string name, string? iconResourceName,
            IEnumerable<object> results)
            : base(tab, name, iconResourceName, results, Enumerable.Empty<object>())
        {
            SelectedItems = new ObservableCollection<TagDefinitionViewModel>();
        }
    }
}
