/*
 * Wraps a tag definition as a node in a selectable tree, whose root chain ends at a
 * TagHierarchyViewModel category. Selecting a node also selects every TagDefinitionViewModel
 * ancestor. Deselecting it clears all descendants, and then clears ancestors the user cannot
 * select when none of their children stays selected. The category decides whether Id and Name come
 * from the model or from the editable subtag. ResolveTags turns a node into the TagData entries it
 * stands for. Selection changes raise SelectionChanged, and subtag edits raise
 * EditableSubtagChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class TagDefinitionViewModel : ReactiveObject, ITagParentSelectableViewModel
{
    public TagDefinition Model { get; }

    public TagDefinitionViewModel(TagDefinition tagDefinition, ITagParentViewModel parent)
    {
        Model = new TagDefinition(tagDefinition);
        Parent = parent;
        // Each child wraps a TagDefinition built from the matching model child and gets this node
        // as Parent. Null Tags gives an empty collection.
        Tags = new ObservableCollection<TagDefinitionViewModel>(tagDefinition.Tags
            ?.Select(x => new TagDefinitionViewModel(new TagDefinition(x), this)).ToList()
            ?? Enumerable.Empty<TagDefinitionViewModel>());
    }
    
    /// <summary>
    /// This copy constructor copies the whole subtree and its selection state. The copy keeps the
    /// same Parent, and each child copy has its copied parent as Parent.
    /// </summary>
    public TagDefinitionViewModel(TagDefinitionViewModel other) : this(other, other.Parent)
    {
    }

    private TagDefinitionViewModel(TagDefinitionViewModel other, ITagParentViewModel parent)
    {
        Model = new TagDefinition(other.Model);
        Parent = parent;
        // Children are copied recursively with the new copy as their parent. Selection is copied
        // through the field, so nothing propagates and no event fires.
        Tags = new ObservableCollection<TagDefinitionViewModel>(other.Tags
            ?.Select(x => new TagDefinitionViewModel(x, this)).ToList()
            ?? Enumerable.Empty<TagDefinitionViewModel>());
        _isSelected = other.IsSelected;
    }
    
    public ObservableCollection<TagDefinitionViewModel> Tags { get; }
    private bool _isSelected;
    
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Parents and children are updated only when the value changes. SelectionChanged and
            // the category's notification run on every set, even when the value is unchanged.
            if (this.TrySetAndRaiseIfChanged(ref _isSelected, value))
            {
                UpdateChildrenAndParentsOnSelectionChanged(value);
            }
            OnSelectionChanged();
            Category.OnSelectionChanged();
        }
    }

    public static string EditableSubTagPropertyName => nameof(EditableSubTag);

    public string EditableSubTag
    {
        get => Model.EditableSubTag;
        set
        {
            // An equal value is ignored. Any other value goes through
            // UpdateEditableSubTagWithoutSelecting.
            if (Model.EditableSubTag == value)
                return;
            UpdateEditableSubTagWithoutSelecting(value);
        }
    }

    /// <summary>
    /// Without a subtag, the model's index is used and the category's index is the fallback. With
    /// one, the edited indexes are used. For example, an empty subtag, a null Model.ButtonNameIndex
    /// and a category index of 3 give 3.
    /// </summary>
    public int? ButtonNameIndex => string.IsNullOrWhiteSpace(EditableSubTag) ? 
        Model.ButtonNameIndex ?? Category.ButtonNameIndex :
        Model.EditedButtonNameIndex ?? Category.EditedButtonNameIndex;

    public void UpdateEditableSubTagWithoutSelecting(string value)
    {
        var oldModelValue = Model.EditableSubTag;
        // The event carries the old model value. Name is raised too, because in an editable
        // category it is the subtag. Selection is not touched.
        Model.EditableSubTag = value;
        EditableSubtagChanged?.Invoke(this, new EditableSubtagChangedEventArgs(oldModelValue, value));
        this.RaisePropertyChanged(nameof(EditableSubTag));
        this.RaisePropertyChanged(nameof(Name));
    }

    public event EventHandler<EditableSubtagChangedEventArgs> EditableSubtagChanged;
    public event EventHandler<EventArgs> SelectionChanged;

    private void OnSelectionChanged()
    {
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public void SetIsSelectedDirectly(bool isSelected)
    {
        // Skips the propagation to parents and children and the category notification done by
        // IsSelected. Events fire only on an actual change.
        if (_isSelected != isSelected)
        {
            _isSelected = isSelected;
            this.RaisePropertyChanged(nameof(IsSelected));
            OnSelectionChanged();
        }
    }

    public TagHierarchyViewModel Category
    {
        get
        {
            // Walks up the parents until a TagHierarchyViewModel or a node without a parent. The
            // result is null when that top node is not a hierarchy.
            var currentCategory = Parent;
            while (currentCategory is not TagHierarchyViewModel
                   && currentCategory.Parent != null)
            {
                currentCategory = currentCategory.Parent;
            }

            return currentCategory as TagHierarchyViewModel;
        }
    }

    public string FullName
    {
        get
        {
            // For example, a parent "A", a name "B" and a subtag "c" give "A>B>c" outside editable
            // categories. In editable categories Name already is the subtag, so it is not appended
            // twice.
            var result = Parent.FullName + ">" + Name;
            if (!IsEditable && !string.IsNullOrWhiteSpace(EditableSubTag))
                result += ">" + EditableSubTag;
            return result;
        }
    }

    public ITagParentViewModel Parent { get; }

    public string TagPanelDisplayName => Model.Name;

    public string HierarchyCheckboxDisplayName => Category.IsEditable || Model.HasMultipleEditableEntries ? "" : Model.Name;

    /// <summary>
    /// Editable categories take their Id from the category and their Name from the subtag.
    /// OriginalId is always the model's id.
    /// </summary>
    public string Id => Category.IsEditable ? Category.Id : Model.Id;
    public string OriginalId => Model.Id;
    public string Name => Category.IsEditable ? EditableSubTag : Model.Name;
    public bool IsEditable => Category.IsEditable;
    public bool IsFictional => Category.IsFictional;

    #region Calculated properties

    protected bool Equals(TagDefinitionViewModel other)
    {
        // Equality and the hash come only from Model, so parent and selection play no part.
        return Equals(Model, other.Model);
    }

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((TagDefinitionViewModel)obj);
    }

    public override int GetHashCode()
    {
        return Model?.GetHashCode() ?? 0;
    }

    public IEnumerable<TagDefinitionViewModel> SelectedTags
    {
        get
        {
            // Pre-order: this node comes before the selected nodes among its descendants.
            if (IsSelected)
            {
                yield return this;
            }

            foreach (var selectedChildTag in Tags.SelectMany(x => x.SelectedTags))
            {
                yield return selectedChildTag;
            }
        }
    }

    /// <summary>
    /// True when no direct child is selected, including when there are no children.
    /// </summary>
    public bool CanHaveEditableSubtag => !Tags.Any(x => x.IsSelected);

    #endregion

    #region Checkbox logic

    private void UpdateChildrenAndParentsOnSelectionChanged(bool newIsSelectedValue)
    {
        if (newIsSelectedValue)
        {
            // The OfType filter skips the category and any other parent that is not a tag
            // definition.
            foreach (TagDefinitionViewModel parent in GetAllParents().OfType<TagDefinitionViewModel>())
            {
                parent.SetIsSelectedWithoutAffectingOthers(true);
            }
        }
        else
        {
            foreach (var tag in GetAllChildren())
            {
                tag.SetIsSelectedWithoutAffectingOthers(false);
            }
            
            //deselect parents that the user cannot select when none of their other children stays selected
            var parentCategories = GetAllParents().OfType<TagDefinitionViewModel>()
                .Where(td => !td.Model.CanUserSelect);
            foreach (var parentTag in parentCategories)
            {
                // A parent stays selected while any of its other direct children is selected.
                if (parentTag.Tags.Where(t => t.IsSelected).Except([this]).Any())
                    continue;

                parentTag.SetIsSelectedWithoutAffectingOthers(false);
            }
        }
    }

    private void SetIsSelectedWithoutAffectingOthers(bool value)
    {
        // Raises IsSelected and SelectionChanged only on a change, without cascading to other
        // nodes.
        if (this.TrySetAndRaiseIfChanged(ref _isSelected, value, nameof(IsSelected)))
        {
            OnSelectionChanged();
        }
    }

    public List<TagDefinitionViewModel> GetAllChildren()
    {
        // Returns every descendant in pre-order, without this node.
        return Tags.SelectMany(t => GetAllChildren(t)).ToList();
    }

    private List<TagDefinitionViewModel> GetAllChildren(TagDefinitionViewModel currentTag)
    {
        var result = new List<TagDefinitionViewModel> { currentTag };
        if (currentTag.Tags.Any())
        {
            foreach (TagDefinitionViewModel childTag in currentTag.Tags)
            {
                result.AddRange(GetAllChildren(childTag));
            }
            return result;
        }

        return result;
    }

    public List<ITagParentViewModel> GetAllParents()
    {
        return GetAllParents(this);
    }

    private List<ITagParentViewModel> GetAllParents(ITagParentViewModel currentItem)
    {
        var result = new List<ITagParentViewModel>();
        if (currentItem.Parent != null)
        {
            // Returns the nearest parent first and the root last.
            result.Add(currentItem.Parent);
            result.AddRange(GetAllParents(currentItem.Parent));
            return result;
        }
        return result;
    }

    #endregion
    
    public IEnumerable<TagData> ResolveTags()
    {
        // A fictional node yields only its subtag, without ids.
        if (IsFictional)
        {
            yield return new TagData()
            {
                Tag = EditableSubTag
            };
            yield break;
        }

        if (!IsEditable)
        {
            yield return new TagData()
            {
                Tag = Name,
                NodeId = Model.Id,
                HierarchyId = Model.HierarchyId
            };
        }

        // For example, a node outside an editable category with subtag "x" yields two entries. In
        // an editable category the same node yields only the subtag entry, and without a subtag it
        // yields none.
        if (!string.IsNullOrEmpty(EditableSubTag))
        {
            yield return new TagData()
            {
                IsSubTag = true,
                Tag = EditableSubTag,
                NodeId = Model.Id,
                HierarchyId = Model.HierarchyId
            };
        }
    }
}
