/*
 * Builds and drives the tag menu for one tag hierarchy of a tagging canvas. The constructor
 * snapshots the tags used by the canvas shapes and the tags currently configured on the canvas.
 * Initialize then creates the menu items, checks those that match the configuration, and only
 * afterwards subscribes to their user-change events. Each user check or uncheck is handled through
 * ObserveOnUI and written into TagsConfiguration.Tags by AddTags or RemoveTags, which compare
 * definitions with TagDefinitionOutputEqualityComparer. Dispose ends all those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using System.Reactive.Linq;
using Pelberia;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging
{
    public class TaggingCanvasTagsGroupMenuItemViewModel
    {
        private readonly TagHierarchyViewModel _hierarchy;
        /// <summary>
        /// Tags found on the canvas shapes when this group was created; they supply the editable
        /// tags and the edited uneditable tags offered as menu items.
        /// </summary>
        private readonly TagDefinitionViewModel[] _existingTagDefinitions;
        private readonly TagDefinitionViewModel[] _selectedTagDefinitions;
        protected TaggingCanvasViewModel _taggingCanvas;

        public string DisplayName => _hierarchy.Model.PluralName;

        private System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        public ObservableCollection<TaggingCanvasTagMenuItemViewModel> TagMenuItems { get; } = new ObservableCollection<TaggingCanvasTagMenuItemViewModel>();

        public TaggingCanvasTagsGroupMenuItemViewModel(TagHierarchyViewModel hierarchy, TaggingCanvasViewModel taggingCanvas)
        {
            this._hierarchy = hierarchy;
            this._taggingCanvas = taggingCanvas;
            this._existingTagDefinitions = GetAllButtonsTagDefinitions();
            this._selectedTagDefinitions = taggingCanvas.TagsConfiguration.Tags.Value.ToArray();
        }

        /// <summary>
        /// Adds one root item at the end of the list, outside the sorted order produced by
        /// Initialize. It is wired up immediately, so later user changes to it update the
        /// configuration.
        /// </summary>
        public TaggingCanvasTagMenuItemViewModel AddTagMenuItemForEditableTags(TagDefinitionViewModel tagDefinition)
        {
            var addTagMenuItem = new TaggingCanvasTagMenuItemViewModel(tagDefinition, null);
            this.SubscribeToMenuItemEvents(addTagMenuItem);
            this.TagMenuItems.Add(addTagMenuItem);
            return addTagMenuItem;
        }

        public void Initialize()
        {
            // The list is flat: child items appear here too, sorted among the rest by their full
            // label using natural string order.
            foreach (var tagMenuItem in GetTagMenuItems().OrderBy(mi => mi.DisplayText, NaturalStringComparer.Instance))
            {
                // Setting IsChecked here raises IsCheckedChangedByUser, but nothing is subscribed
                // yet, so restoring the initial state does not rewrite the configuration. Checking
                // a child also checks its parent item.
                tagMenuItem.IsChecked = this._selectedTagDefinitions.Any(t=> TagDefinitionOutputEqualityComparer.Instance.Equals(t, tagMenuItem.TagDefinition));
                this.TagMenuItems.Add(tagMenuItem);
            }

            foreach(var menuItem in TagMenuItems)
            {
                this.SubscribeToMenuItemEvents(menuItem);
            }
        }

        protected virtual List<TaggingCanvasTagMenuItemViewModel> GetTagMenuItems()
        {
            var allMenuItems = new List<TaggingCanvasTagMenuItemViewModel>();
            // An editable hierarchy gets one root item for each distinct tag already used on a
            // shape in this hierarchy.
            if (this._hierarchy.IsEditable)
            {
                foreach (var editableTag in _existingTagDefinitions.Where(t=>t.Category.Model.Id == this._hierarchy.Id).Distinct(TagDefinitionOutputEqualityComparer.Instance))
                {
                    allMenuItems.Add(new TaggingCanvasTagMenuItemViewModel(editableTag, null));
                }
            }
            else
            {
                // Ordering by level creates parent items before child items, so the lookup below
                // can find them. A tag whose parent has no item, such as one under a
                // non-selectable tag, becomes a root item.
                foreach (var tagDefinition in this._hierarchy.AllTags.Where(t => t.Model.CanUserSelect).OrderBy(t => t.Model.Level))
                {
                    var parent = tagDefinition.Model.Level == 0 ? null : allMenuItems.FirstOrDefault(mi => tagDefinition.Parent == mi.TagDefinition);
                    allMenuItems.Add(new TaggingCanvasTagMenuItemViewModel(tagDefinition, parent));
                }

                var uneditableTagsWithEditableSubTags = new List<TaggingCanvasTagMenuItemViewModel>();
                // Tags on shapes in this uneditable hierarchy that carry a non-blank sub tag
                // become extra items, one per pair of model id and sub tag.
                var editedUneditableTags = _existingTagDefinitions.Where(t => t.Category.Model.Id == this._hierarchy.Id && !String.IsNullOrWhiteSpace(t.EditableSubTag));
                foreach (var appliedTag in editedUneditableTags)
                {
                    if (uneditableTagsWithEditableSubTags.FirstOrDefault(mi => mi.TagDefinition.Model.Id == appliedTag.Model.Id && appliedTag.EditableSubTag == mi.TagDefinition.EditableSubTag) == null)
                    {
                        var menuItemWithMatchingTag = allMenuItems.FirstOrDefault(mi => mi.TagDefinition.Model.Id == appliedTag.Model.Id);
                        // Such an item sits under the item of the same tag, except in categories
                        // with multiple editable entries, where it becomes a root item.
                        var menuItem = new TaggingCanvasTagMenuItemViewModel(appliedTag, appliedTag.Category.HasTagsWithMultipleEditableEntries ? null : menuItemWithMatchingTag);
                        uneditableTagsWithEditableSubTags.Add(menuItem);
                        allMenuItems.Add(menuItem);
                    }
                }
            }
            return allMenuItems;
        }

        /// <summary>
        /// Shapes whose configuration is not an IShapeTagConfiguration, or whose Tags are null,
        /// contribute nothing; duplicate definitions across shapes are kept.
        /// </summary>
        protected TagDefinitionViewModel[] GetAllButtonsTagDefinitions()
        {
            return this._taggingCanvas.Shapes.SelectMany(s => (s.Configuration as IShapeTagConfiguration)?.Tags ?? Enumerable.Empty<TagDefinitionViewModel>())
                .ToArray();
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        private void SubscribeToMenuItemEvents(TaggingCanvasTagMenuItemViewModel addTagMenuItem)
        {
            // Each event is delivered to the handler through ObserveOnUI, and the subscription
            // lives until Dispose.
            Observable.FromEventPattern<EventArgs>(h => addTagMenuItem.IsCheckedChangedByUser += h, h => addTagMenuItem.IsCheckedChangedByUser -= h)
                .ObserveOnUI()
                .Subscribe(e => TagMenuItems_IsCheckedChangedByUser(e.Sender, e.EventArgs))
                .DisposeWith(_disposables);
        }

        private void TagMenuItems_IsCheckedChangedByUser(object sender, EventArgs eventArgs)
        {
            var menuItem = (TaggingCanvasTagMenuItemViewModel)sender;
            // Items for tags the user cannot select leave the configuration unchanged; an item
            // with a null TagDefinition passes this check.
            if (menuItem.TagDefinition?.Model.CanUserSelect == false)
            {
                return;
            }

            if (menuItem.IsChecked)
            {
                this.AddTags(menuItem);
            }
            else
            {
                this.RemoveTags(menuItem);
            }
        }

        protected void AddTags(TaggingCanvasTagMenuItemViewModel checkedMenuItem)
        {
            var tagsToAdd = checkedMenuItem.GetTagsToAdd();
            var editableTagsToRemove = new List<TagDefinitionViewModel>();
            // For each uneditable, single-entry tag with a sub tag, a copy without the sub tag is
            // queued for removal, so the plain form of that tag is replaced by the edited one.
            foreach(var e in tagsToAdd.Where(td => td.Category.IsEditable == false && td.EditableSubTag != null && td.Category.HasTagsWithMultipleEditableEntries == false))
            {
                var clonedUneditableTag = new TagDefinitionViewModel(e);
                clonedUneditableTag.EditableSubTag = null;
                if (tagsToAdd.Contains(e))
                {
                    editableTagsToRemove.Add(clonedUneditableTag);
                }
            }
            if (tagsToAdd.Any())
            {
                // Configured tags equal to any new or replaced tag are dropped. Then the result of
                // a second GetTagsToAdd call is appended, and the whole list is sorted by level.
                _taggingCanvas.TagsConfiguration.Tags.Value = this._taggingCanvas.TagsConfiguration.Tags.Value.Except(tagsToAdd.Concat(editableTagsToRemove), TagDefinitionOutputEqualityComparer.Instance).Concat(checkedMenuItem.GetTagsToAdd()).OrderBy(t=> t.Model.Level).ToArray();
            }
        }

        protected void RemoveTags(TaggingCanvasTagMenuItemViewModel uncheckedMenuItem)
        {
            var tag = uncheckedMenuItem.TagDefinition;
            var uneditableTag = tag.Category.Model;
            // An edited tag of an uneditable single-entry category is kept and only loses its sub
            // tag. This is changed in place on the first matching configured tag, and Tags.Value
            // itself is not reassigned.
            if (uneditableTag.IsEditable == false && tag.EditableSubTag != null && uneditableTag.HasTagsWithMultipleEditableEntries == false)
            {
                _taggingCanvas.TagsConfiguration.Tags.Value.First(t=> TagDefinitionOutputEqualityComparer.Instance.Equals(t, tag)).EditableSubTag = null;
            }
            else
            {
                // Otherwise this item's tag, its descendants' tags and any non-selectable
                // ancestors are removed by output equality.
                var tagsToRemove = uncheckedMenuItem.GetTagsToRemove();
                if (tagsToRemove.Any())
                {
                    _taggingCanvas.TagsConfiguration.Tags.Value = _taggingCanvas.TagsConfiguration.Tags.Value.Except(tagsToRemove, TagDefinitionOutputEqualityComparer.Instance).ToArray();
                }
            }
        }
    }
}
