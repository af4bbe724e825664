/*
 * Wraps one TagHierarchy model for the tagging UI. It copies the model's values, holds view models
 * for the level 0 tag definitions in the observable Tags collection, and flattens the whole tree
 * through AllTags. CreateFromModels builds view models for a batch of hierarchies and links each
 * one to the others that share its non-empty SingleSelectGroup. SetTags and AddNewEmptyTag change
 * the model's tag list and the Tags collection together and raise notifications for both Tags and
 * AllTags; insertion also raises NewTagDefinitionAdded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public class TagHierarchyViewModel : ReactiveUI.ReactiveObject, ITagParentViewModel
    {
        /// <summary>
        /// Built from TagHierarchy.Dummy and flagged IsFictional on first access to Dummy; later
        /// accesses return that same instance.
        /// </summary>
        private static readonly Lazy<TagHierarchyViewModel> _dummy = new Lazy<TagHierarchyViewModel>(() =>
            new TagHierarchyViewModel(TagHierarchy.Dummy) { IsFictional = true });

        private IEnumerable<TagHierarchyViewModel> _singleSelectionGroup;

        public event EventHandler<TagDefinitionViewModel> NewTagDefinitionAdded;

        public static TagHierarchyViewModel Dummy => _dummy.Value;

        public TagHierarchy Model { get; }

        public static IEnumerable<TagHierarchyViewModel> CreateFromModels(IEnumerable<TagHierarchy> hierarchies)
        {
            var vms = hierarchies.Select(x => new TagHierarchyViewModel(x)).ToList();
            // Hierarchies with a null or empty group are skipped. For example, with groups "A",
            // "A" and "" the first two each get the other as their SingleSelectionGroup, and the
            // third keeps a null backing field.
            foreach (var group in vms.Where(x => !string.IsNullOrEmpty(x.Model.SingleSelectGroup))
                .GroupBy(x => x.Model.SingleSelectGroup))
            foreach (var tag in group)
                tag.SingleSelectionGroup = group.Except(new[] { tag }).ToList();

            return vms;
        }

        private TagHierarchyViewModel(TagHierarchy category)
        {
            Model = category;

            // Only level 0 definitions become direct children here. A null model tag list gives an
            // empty collection.
            var allTags = category.Tags?.Where(td => td.Level == 0).Select(x => new TagDefinitionViewModel(x, this));
            Tags = new ObservableCollection<TagDefinitionViewModel>(allTags ?? Enumerable.Empty<TagDefinitionViewModel>());
        }

        public string Id => Model.Id;
        public string Name => Model.Name;
        public string Group => Model.Group;
        public string FullName => Model.Name;
        public bool IsEditable => Model.IsEditable;
        public bool HasCustomTags => Model.HasCustomTags;
        public int? ButtonNameIndex => Model.ButtonNameIndex;
        public int? EditedButtonNameIndex => Model.EditedButtonNameIndex;
        public bool HasTagsWithMultipleEditableEntries => Model.HasTagsWithMultipleEditableEntries;

        public bool IsFictional { get; private set; }

        public bool HasVolatileIds => HasCustomTags;

        public IEnumerable<TagHierarchyViewModel> SingleSelectionGroup
        {
            // A hierarchy that was never grouped returns an empty sequence, so callers need no
            // null check.
            get => _singleSelectionGroup ?? Enumerable.Empty<TagHierarchyViewModel>();
            private set => _singleSelectionGroup = value;
        }

        /// <summary>
        /// Always null, so a walk up the parent chain stops at the hierarchy.
        /// </summary>
        public ITagParentViewModel Parent => null;

        public bool ShowHeader => Model.ShowHeader;

        public void SetTags(IEnumerable<TagDefinition> tags)
        {
            Model.Tags = tags;
            Tags.Clear();
            // Unlike the constructor, each view model wraps a new TagDefinition built from x
            // rather than the model's own instance.
            var tagDefinitions = Model.Tags?.Where(td => td.Level == 0).Select(x => new TagDefinitionViewModel(new TagDefinition(x), this));
            foreach (var tagDefinition in tagDefinitions ?? Enumerable.Empty<TagDefinitionViewModel>()) Tags.Add(tagDefinition);
            
            this.RaisePropertyChanged(nameof(Tags));
            this.RaisePropertyChanged(nameof(AllTags));
        }

        public TagDefinitionViewModel AddNewEmptyTag(string editableSubTag = null)
        {
            var definition = new TagDefinition(FullName, Id);
            // Prepending keeps the model's order in line with the view model inserted at index 0
            // below. Model.Tags must not be null here, because Prepend throws on a null source.
            Model.Tags = Model.Tags.Prepend(definition).ToList();
            var definitionViewModel = new TagDefinitionViewModel(definition, this)
            {
                EditableSubTag = editableSubTag?.TrimEnd(),
                IsSelected = false
            };

            InsertTag(0, definitionViewModel);
            return definitionViewModel;
        }

        public void InsertTag(int index, TagDefinitionViewModel tag)
        {
            Tags.Insert(index, tag);
            this.RaisePropertyChanged(nameof(Tags));
            this.RaisePropertyChanged(nameof(AllTags));
            // Subscribers are notified only after the collection and the Tags and AllTags
            // notifications are updated.
            NewTagDefinitionAdded?.Invoke(this, tag);
        }

        public ObservableCollection<TagDefinitionViewModel> Tags { get; }

        /// <summary>
        /// Depth-first, parent before children: a top-level A with children B (which holds C) and D
        /// yields A, B, C, D.
        /// </summary>
        public IEnumerable<TagDefinitionViewModel> AllTags => Tags?.SelectMany(GetAllSubTags) ?? Enumerable.Empty<TagDefinitionViewModel>();

        public event EventHandler<EventArgs> SelectionChanged;

        public void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private static IEnumerable<TagDefinitionViewModel> GetAllSubTags(TagDefinitionViewModel tag)
        {
            yield return tag;

            // A tag with a null Tags collection contributes only itself.
            if (tag.Tags == null)
                yield break;

            foreach (var subTag in tag.Tags.SelectMany(GetAllSubTags))
                yield return subTag;
        }
    }
}
