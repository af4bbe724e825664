/*
 * Represents one entry of a tag menu as a node in a tree. The constructor links each item into its
 * parent's Children, so creating parents first builds a full hierarchy. Checking an item also
 * checks every ancestor, and unchecking it clears every descendant. These cascaded changes do not
 * raise IsCheckedChangedByUser, which fires only for the item whose IsChecked was set directly.
 * GetTagsToAdd and GetTagsToRemove turn an item into the tag definitions a caller should add to or
 * drop from a tag list, and DisplayText gives its label, built once and cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;


namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging
{
    public class TaggingCanvasTagMenuItemViewModel : ReactiveObject
    {
        private bool _isChecked;
        private string _displayText;
        public TagDefinitionViewModel TagDefinition { get; }
        public TaggingCanvasTagMenuItemViewModel Parent { get; }
        public string FullPath { get; protected set; }

        /// <summary>
        /// Raised once per change made through the IsChecked setter, after ancestor and descendant
        /// states have already been updated; items changed by the cascade never raise it.
        /// </summary>
        public event EventHandler<EventArgs> IsCheckedChangedByUser;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    SetIsCheckedWithoutRaisingChangedByUserEvent(value);
                    IsCheckedChangedByUser?.Invoke(this, EventArgs.Empty);
                    // Only this item's TagDefinition gets IsSelected; definitions behind ancestors
                    // or descendants changed by the cascade keep their previous value.
                    TagDefinition.IsSelected = value;
                }
            }
        }


        public ObservableCollection<TaggingCanvasTagMenuItemViewModel> Children { get; }

        public TaggingCanvasTagMenuItemViewModel(TagDefinitionViewModel sourceTagDefinition, TaggingCanvasTagMenuItemViewModel parent)
        {
            this.TagDefinition = sourceTagDefinition;
            this.Parent = parent;
            this.Children = new ObservableCollection<TaggingCanvasTagMenuItemViewModel>();

            // A null parent makes this a root item; otherwise the item appears in the parent's
            // Children as soon as it is constructed.
            if (this.Parent != null)
            {
                this.Parent.Children.Add(this);
            }

            this.InitializeDisplayText();
            this.FullPath = this.TagDefinition.FullName;
        }

        public string DisplayText
        {
            get
            {
                // Computed on first read and then kept, so later changes to the tag's name or sub
                // tag do not show in the label.
                if (_displayText == null)
                {
                    _displayText = InitializeDisplayText();
                }
                return _displayText;
            }
        }

        /// <summary>
        /// Walks upward on true and downward on false. For example, checking a grandchild checks
        /// its parent and grandparent, and unchecking the grandparent then unchecks both items
        /// below it. RaiseAndSetIfChanged still notifies bindings of each change.
        /// </summary>
        protected virtual void SetIsCheckedWithoutRaisingChangedByUserEvent(bool value)
        {
            this.RaiseAndSetIfChanged(ref _isChecked, value, nameof(IsChecked));
            if (value && this.Parent != null)
            {
                this.Parent.SetIsCheckedWithoutRaisingChangedByUserEvent(true);
            }
            if (!value)
            {
                this.Children.ForEach(c => c.SetIsCheckedWithoutRaisingChangedByUserEvent(false));
            }
        }

        /// <summary>
        /// Collects the tags of all descendant items and this item's own tag. It also adds any
        /// ancestor definitions whose model has CanUserSelect set to false.
        /// </summary>
        public virtual List<TagDefinitionViewModel> GetTagsToRemove()
        {
            return this.GetAllChildren()
                .Select(mi => mi.TagDefinition)
                .Concat(new[] { TagDefinition })
                .Concat(
                    this.TagDefinition.GetAllParents().OfType<TagDefinitionViewModel>().Where(td => td.Model.CanUserSelect == false)
                )
                .ToList();
        }

        /// <summary>
        /// Editable categories yield a single new definition built from this tag. Uneditable ones
        /// without a sub tag yield the tag plus all its ancestors. Uneditable ones with a sub tag
        /// go through the cloning path below.
        /// </summary>
        public virtual List<TagDefinitionViewModel> GetTagsToAdd()
        {
            if (this.TagDefinition.Category.IsEditable || this.TagDefinition.Category.HasTagsWithMultipleEditableEntries)
            {
                return new List<TagDefinitionViewModel> { new TagDefinitionViewModel(this.TagDefinition) };
            }
            else if (this.TagDefinition.EditableSubTag == null)
            {
                return this.TagDefinition.GetAllParents().OfType<TagDefinitionViewModel>().Concat( new [] {TagDefinition}).ToList();
            }
            else
            {
                return GetTagsToAddForEditedTagOfUneditableHierarchy();
            }
        }

        /// <summary>
        /// Clones the first definition of a chain made of the reversed GetAllParents result
        /// followed by the parent item's tag. It keeps the clones that match that chain under the
        /// output comparer, writes the trimmed sub tag onto the clone matching the parent item's
        /// tag, and marks them all selected. Requires a non-null Parent.
        /// </summary>
        private List<TagDefinitionViewModel> GetTagsToAddForEditedTagOfUneditableHierarchy()
        {
            var parents = this.TagDefinition.GetAllParents().OfType<TagDefinitionViewModel>().Reverse().Concat(new[] { Parent.TagDefinition });
            var myClone = new TagDefinitionViewModel(parents.First()); //clone also my children
            var clonedTagDefinitionsRelevantForRemoval = new List<TagDefinitionViewModel>();
            foreach (var clonedDefinition in myClone.GetAllChildren().Concat(new[] { myClone }))
            {
                if (parents.Any(pd => TagDefinitionOutputEqualityComparer.Instance.Equals(clonedDefinition, pd)))
                {
                    clonedTagDefinitionsRelevantForRemoval.Add(clonedDefinition);
                }
            }
            clonedTagDefinitionsRelevantForRemoval
                .FirstOrDefault(ri => TagDefinitionOutputEqualityComparer.Instance.Equals(ri, Parent.TagDefinition)).EditableSubTag = TagDefinition.EditableSubTag?.TrimEnd();
            foreach (var definition in clonedTagDefinitionsRelevantForRemoval)
            {
                definition.IsSelected = true;
            }
            return clonedTagDefinitionsRelevantForRemoval;
        }

        /// <summary>
        /// Direct children come first, then each child's own descendants in turn. For children B
        /// and C, where B has child D, the result is B, C, D. A leaf returns a new empty list.
        /// </summary>
        public List<TaggingCanvasTagMenuItemViewModel> GetAllChildren()
        {
            if (this.Children.Count == 0)
            {
                return new List<TaggingCanvasTagMenuItemViewModel>();
            }
            else
            {
                var all = this.Children.ToList();
                foreach (var child in this.Children)
                {
                    all.AddRange(child.GetAllChildren());
                }
                return all;
            }
        }

        protected virtual string InitializeDisplayText()
        {
            // Editable categories show only the sub tag, which may be null.
            if (this.TagDefinition.Category.IsEditable || this.TagDefinition.Category.HasTagsWithMultipleEditableEntries)
            {
                return this.TagDefinition.EditableSubTag;
            }

            // Otherwise the label joins, with " > ", the ancestor names in reversed GetAllParents
            // order, the tag's own name and any non-blank sub tag, giving for example "A > B > x".
            var names = this.TagDefinition.GetAllParents().OfType<TagDefinitionViewModel>().Reverse().Select(p => p.Name).ToList();
            names.Add(this.TagDefinition.Name);
            if (!String.IsNullOrWhiteSpace(this.TagDefinition.EditableSubTag))
            {
                names.Add(this.TagDefinition.EditableSubTag);
            }
            return String.Join(" > ", names);
        }
    }
}
