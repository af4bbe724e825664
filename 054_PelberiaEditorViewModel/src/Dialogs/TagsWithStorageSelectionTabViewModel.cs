/*
 * Backs a selection tab that lists the tag definitions of one tag hierarchy, each paired with a
 * stored generic item. GetAllAvailableItems reads the stored items through the data provider. It
 * also stores any applied tags that lack an entry, and records every view-model/model pair in a
 * mapping list. Archiving, deleting, renaming and duplicate checks all rely on that list, and they
 * write back through the data aggregator. Initialize then preselects the items that match the
 * selected tags. For the hierarchy named "User Tags", names are normalized into a
 * category-plus-name form, a category filter is kept in step with the available items, and
 * creating or editing goes through a category-and-name dialog.
 */
using System.Collections.Specialized;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Avalonia.Collections;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class TagsWithStorageSelectionTabViewModel : SelectionTabViewModel<TagDefinitionViewModel, string>
{
    /// <summary>
    /// The hierarchy name is compared with this value to switch on the user-tag behaviour:
    /// normalization, the category filter and the category dialogs.
    /// </summary>
    internal const string UserTagsHierarchyName = "User Tags";

    protected readonly TagHierarchyViewModel _tagHierarchy;
    private readonly IDataAggregator _dataAggregator;
    private readonly IDataProvider _dataProvider;
    private readonly GenericItemType _genericItemType;
    private readonly AppBroker _appBroker;
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly ContextBroker _contextBroker;
    private readonly TagDefinitionViewModel[] _existingTags;
    private readonly TagDefinitionViewModel[] _selectedTags;
    /// <summary>
    /// Lookups in this list compare view models by reference, so only the exact instance that was
    /// added resolves to its stored model.
    /// </summary>
    private readonly List<(TagDefinitionViewModel vm, TagDefinitionGenericModel model)> _tagDefinitionToModelMappings = new();

    private bool IsUserTagsTab => _tagHierarchy.Name == UserTagsHierarchyName;

    public bool IsPickOrCreateMode { get; set; }

    public override string PluralName => _tagHierarchy.Model.PluralName;

    /// <summary>
    /// Drops one trailing "s", so a hierarchy named "Colors" gives "Color", and a name without a
    /// trailing "s" is used as is.
    /// </summary>
    public override string SingularName => _tagHierarchy.Name.EndsWith("s")
        ? _tagHierarchy.Name[..^1]
        : _tagHierarchy.Name;

    public override string PluralGroupName => "Tags";

    public override string SingularGroupName => "Tag";

    public override string SelectionHeaderName => "Existing";

    public override bool CanAddNewItems => true;

    public override bool IsArchivingEnabled => true;

    public override bool IsEditable => true;

    public override bool IsCategoryFilterVisible => IsUserTagsTab;


    public TagsWithStorageSelectionTabViewModel(
        GenericItemType genericItemType,
        TagHierarchyViewModel tagHierarchy,
        TagDefinitionViewModel[] existingTags,
        TagDefinitionViewModel[] selectedTags,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        ContextBroker contextBroker,
        IDataAggregator dataAggregator,
        IDataProvider dataProvider)
        : base(appBroker, infrastructureBroker, contextBroker)
    {
        _tagHierarchy = tagHierarchy;
        _dataAggregator = dataAggregator;
        _dataProvider = dataProvider;
        _genericItemType = genericItemType;
        _existingTags = existingTags;
        _selectedTags = selectedTags;
        _appBroker = appBroker;
        _infrastructureBroker = infrastructureBroker;
        _contextBroker = contextBroker;
    }


    /// <summary>
    /// Read by IsAssignedToButton to tell the add dialog which names are already assigned; defaults
    /// to empty until a caller sets it.
    /// </summary>
    public TagDefinitionViewModel[] AssignedTags { get; set; } = [];


    protected override async Task<IEnumerable<TagDefinitionViewModel>> GetAllAvailableItems()
    {
        // The query is lazy, so each enumeration of it, including through appliedTagsWitoutEntries
        // below, builds fresh copies of the applied tags in this hierarchy.
        IEnumerable<TagDefinitionViewModel> appliedTags = _existingTags
            .Where(t => t.Category.Model.Id == _tagHierarchy.Model.Id)
            .Select(t => new TagDefinitionViewModel(t));

        IEnumerable<GenericItem> existingItems = await _dataProvider.GenericItems.GetAllByType(_genericItemType);
        List<TagDefinitionViewModel> savedTags = new();

        // CreateNewTagDefinition also adds each view model to the hierarchy, so loading changes
        // the hierarchy's tag list as well as building this list.
        foreach (TagDefinitionGenericModel savedGenericItem in existingItems.Select(gi => new TagDefinitionGenericModel(gi)))
        {
            TagDefinitionViewModel viewModel = CreateNewTagDefinition(savedGenericItem.Name);
            savedTags.Add(viewModel);
            _tagDefinitionToModelMappings.Add((viewModel, savedGenericItem));
        }

        // An applied tag counts as stored when some stored view model is equal to it under the
        // output comparer.
        IEnumerable<TagDefinitionViewModel> appliedTagsWitoutEntries = appliedTags
            .Where(t => !savedTags.Any(st => TagDefinitionOutputEqualityComparer.Instance.Equals(t, st)));

        if (appliedTagsWitoutEntries.Any())
        {
            // Only distinct names are stored, so two applied tags with the same sub tag produce a
            // single stored item.
            IEnumerable<TagDefinitionGenericModel> savedGenericItems = await SaveNewTags(appliedTagsWitoutEntries.Select(t => t.EditableSubTag).Distinct());

            foreach (TagDefinitionGenericModel savedGenericItem in savedGenericItems)
            {
                // Pairs each newly stored model with the first applied tag of that exact name;
                // later tags sharing the name get no mapping.
                TagDefinitionViewModel? matchingTag = appliedTagsWitoutEntries.FirstOrDefault(i => i.EditableSubTag == savedGenericItem.Name);
                if (matchingTag is not null)
                {
                    _tagDefinitionToModelMappings.Add((matchingTag, savedGenericItem));
                    savedTags.Add(matchingTag);
                }
            }
        }

        return savedTags;
    }

    public override async Task Initialize()
    {
        await base.Initialize();

        // Keeps the available items that equal a selected tag, and one item from each group of
        // equal items, so a tag is not added twice.
        List<TagDefinitionViewModel> updatedResults = AllAvailableItems.Items
            .Where(at => _selectedTags.Any(st => TagDefinitionOutputEqualityComparer.Instance.Equals(at, st)))
            .Distinct(TagDefinitionOutputEqualityComparer.Instance)
            .ToList();

        AddToResults(updatedResults);

        if (IsUserTagsTab)
        {
            RefreshCategoryFilterOptions();
            // Category options are rebuilt whenever the available list changes; the handler is
            // detached when _disposables is disposed.
            AllAvailableItems.Items.CollectionChanged += OnAvailableItemsChanged;
            Disposable.Create(() => AllAvailableItems.Items.CollectionChanged -= OnAvailableItemsChanged).DisposeWith(_disposables);
        }
    }

    protected override bool FilterItem(string? searchText, TagDefinitionViewModel item)
    {
        // The category filter is applied before the text search, so text never brings back an item
        // from another category.
        if (!MatchesCategoryFilter(item))
        {
            return false;
        }

        // Case-insensitive substring match, for example "red" matches "Dark Red"; an empty search
        // accepts every item in the category.
        return string.IsNullOrEmpty(searchText) || item.EditableSubTag?.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1;
    }

    private bool MatchesCategoryFilter(TagDefinitionViewModel item)
    {
        // Without a chosen category, or outside the user-tags tab, every item passes.
        if (!IsUserTagsTab || SelectedCategoryFilter == CategoryFilterItem.All)
        {
            return true;
        }

        // When a specific category is chosen, items whose name yields no category are left out.
        return UserTagPrefixedName.TryGetCategoryAndOptionalName(item.EditableSubTag, out string? category, out _)
            && string.Equals(category, SelectedCategoryFilter.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    protected override string GetSortingFieldName() => nameof(TagDefinitionViewModel.EditableSubTag);

    protected override string GetDisplayText(TagDefinitionViewModel item) => item?.EditableSubTag;

    protected override async Task<TagDefinitionViewModel> CreateNewItem(string name)
    {
        if (IsUserTagsTab)
        {
            // Normalizing before creating keeps the stored name and the displayed name in the same
            // form as edits and validation use.
            name = UserTagPrefixedName.Normalize(name);
        }

        TagDefinitionViewModel newTag = CreateNewTagDefinition(name);
        TagDefinitionGenericModel savedGenericItem = await SaveNewTag(name);
        _tagDefinitionToModelMappings.Add((newTag, savedGenericItem));

        return newTag;
    }

    private async Task<List<TagDefinitionGenericModel>> SaveNewTags(IEnumerable<string> names)
    {
        var newItems = new List<TagDefinitionGenericModel>();

        // All models are built first so that one batch create call stores every name.
        foreach (string name in names)
        {
            newItems.Add(CreateNewGenericItem(name));
        }

        await _dataAggregator.GenericItems.Create(newItems.Select(t => t.Data));
        return newItems;
    }

    private async Task<TagDefinitionGenericModel> SaveNewTag(string name)
    {
        TagDefinitionGenericModel tagDefinitionModel = CreateNewGenericItem(name);

        await _dataAggregator.GenericItems.Create(tagDefinitionModel.Data);
        return tagDefinitionModel;
    }

    private TagDefinitionGenericModel CreateNewGenericItem(string name)
    {
        // A null name is stored as an empty string, and the last-used date is taken in UTC.
        var tagDefinitionModel = new TagDefinitionGenericModel(null)
        {
            Name = name ?? "",
            HierarchyId = _tagHierarchy.Model.Id,
            GenericType = _genericItemType,
            IsArchived = false,
            LastUsedDate = DateTime.UtcNow
        };

        // Links the item to the first tag flagged for multiple editable entries; First throws if
        // the hierarchy flag is set but no tag carries it.
        if (_tagHierarchy.Model.HasTagsWithMultipleEditableEntries)
        {
            tagDefinitionModel.TagDefinitionId = _tagHierarchy.Tags.First(t => t.Model.HasMultipleEditableEntries).Model.Id;
        }

        return tagDefinitionModel;
    }

    private TagDefinitionViewModel CreateNewTagDefinition(string name)
    {
        TagDefinitionViewModel viewModel;
        // Hierarchies with a multi-entry tag get a child of that tag with the trimmed name,
        // inserted at the front; otherwise the hierarchy creates a plain tag.
        if (_tagHierarchy.HasTagsWithMultipleEditableEntries)
        {
            TagDefinitionViewModel parent = _tagHierarchy.Tags.First(t => t.Model.HasMultipleEditableEntries);
            viewModel = new TagDefinitionViewModel(parent.Model, _tagHierarchy)
            {
                EditableSubTag = name?.TrimEnd(),
            };
            _tagHierarchy.InsertTag(0, viewModel);
        }
        else
        {
            viewModel = _tagHierarchy.AddNewEmptyTag(name);
        }

        return viewModel;
    }

    protected override TagDefinitionViewModel GetExistingItem(string newName)
    {
        // Exact, case-sensitive match; returns null when no available item has that name.
        return AllAvailableItems.Items
            .FirstOrDefault(i => i.EditableSubTag == newName);
    }

    protected override bool GetIsItemArchived(TagDefinitionViewModel item)
    {
        // An unmapped item yields a default tuple with a null model, so it counts as not archived.
        return _tagDefinitionToModelMappings.FirstOrDefault(m => m.vm == item).model?.IsArchived ?? false;
    }

    protected override async Task DeleteItem(TagDefinitionViewModel item)
    {
        // Only mapped items have a stored entry to delete; the view model and its mapping stay in
        // memory.
        if (!_tagDefinitionToModelMappings.Any(m => m.vm == item))
        {
            return;
        }

        TagDefinitionGenericModel savedGenericItem = _tagDefinitionToModelMappings.First(m => m.vm == item).model;
        await _dataAggregator.GenericItems.Delete(savedGenericItem.Id);
    }

    protected override bool GetCanArchiveItem(TagDefinitionViewModel item)
    {
        // Only items with a stored entry can be archived.
        return _tagDefinitionToModelMappings.Any(m => m.vm == item);
    }

    protected override async Task UpdateItems(IEnumerable<TagDefinitionViewModel> items, bool newIsArchivedState, DateTime newLastUsedDate)
    {
        var itemsToUpdate = new List<TagDefinitionGenericModel>();
        foreach (TagDefinitionViewModel item in items)
        {
            // Unmapped items are skipped; the mapped models are changed in memory before the
            // single batch update.
            if (_tagDefinitionToModelMappings.Any(m => m.vm == item))
            {
                TagDefinitionGenericModel savedGenericItem = _tagDefinitionToModelMappings.FirstOrDefault(m => m.vm == item). model!;
                savedGenericItem.IsArchived = newIsArchivedState;
                savedGenericItem.LastUsedDate = newLastUsedDate;
                itemsToUpdate.Add(savedGenericItem);
            }
        }

        await _dataAggregator.GenericItems.Update(itemsToUpdate.Select(i => i.Data));
    }

    protected override string GetValidationError(string newValue, TagDefinitionViewModel editingItem = null)
    {
        // An empty value is rejected only for hierarchies without a multi-entry tag, where a blank
        // sub tag has nothing to hang on.
        if (!_tagHierarchy.HasTagsWithMultipleEditableEntries)
        {
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return "Required";
            }
        }

        if (IsUserTagsTab)
        {
            // User-tag format errors are returned before the duplicate check, which then compares
            // the normalized form.
            string? formatError = UserTagPrefixedName.GetFullNameValidationError(newValue);
            if (formatError is not null)
            {
                return formatError;
            }

            newValue = UserTagPrefixedName.Normalize(newValue);
        }

        // Duplicates are sought among both available and chosen items with an exact match on the
        // trimmed value. The edited item itself is ignored, as are items whose stored entry is
        // archived. Renaming "Red" to "Red " is allowed, but reusing another live "Red" is not.
        if ((AllAvailableItems.Items).Concat(ResultItems.Items).Any(i =>
            {
                if (i.EditableSubTag == newValue.Trim())
                {
                    if (editingItem == null || editingItem != i)
                    {
                        return !_tagDefinitionToModelMappings.Any(m => m.vm == i && m.model.IsArchived);
                    }
                }
                return false;
            }))
        {
            return "This value is already used!";
        }

        return null;
    }

    protected override async Task<string?> AskForNewItemNameAsync(string? text)
    {
        if (!IsUserTagsTab)
        {
            return await base.AskForNewItemNameAsync(text);
        }

        // An empty text outside pick-or-create mode starts from a generated name; otherwise the
        // given text, or empty, is split.
        string initial = string.IsNullOrEmpty(text) && !IsPickOrCreateMode ? GetNewItemName() : (text ?? string.Empty);
        UserTagPrefixedName.TryGetCategoryAndOptionalName(initial, out string? category, out string? name);
        // A value that yields no category is treated entirely as the name with an empty category.
        if (category is null)
        {
            category = string.Empty;
            name = initial;
        }

        // Prefills the category from the active filter when the text gave none and the filter is a
        // user-defined category.
        if (string.IsNullOrEmpty(category) && SelectedCategoryFilter?.IsUserDefined == true)
        {
            category = SelectedCategoryFilter.Name;
        }

        if (IsPickOrCreateMode)
        {
            return await AskForAddUserTagNameAsync(category, name);
        }

        // This path validates through ValidateNewItemName and only allows entering a new name.
        var dialog = new EnterUserTagNameDialogViewModel(
            "New " + SingularName,
            category,
            name,
            newValue => ValidateNewItemName(newValue),
            _infrastructureBroker,
            _appBroker,
            categorySuggestions: GetExistingCategories(),
            isNewNameOnly: true,
            isCategoryChecked: !string.IsNullOrEmpty(category),
            isNameChecked: true);

        return await _infrastructureBroker.DialogService.OpenEnterUserTagNameDialogAsync(dialog, parentDialog: null);
    }

    private async Task<string?> AskForAddUserTagNameAsync(string category, string name)
    {
        IUserConfigurationService configuration = _contextBroker.UserConfigurationService;
        TaggingOptions options = configuration.Options.Current.TaggingOptions;

        // No validation runs here; the dialog receives the existing names and an assigned-check to
        // work with instead. The checkbox states come from the saved options and default to
        // checked.
        var dialog = new EnterUserTagNameDialogViewModel(
            "Add User Tag",
            category,
            name,
            _ => null,
            _infrastructureBroker,
            _appBroker,
            categorySuggestions: GetExistingCategories(),
            existingUserTags: GetExistingUserTagFullNames(),
            isAlreadyAssigned: IsAssignedToButton,
            isNewNameOnly: false,
            isCategoryChecked: options.AddUserTagIsCategoryChecked ?? true,
            isNameChecked: options.AddUserTagIsNameChecked ?? true);

        string? result = await _infrastructureBroker.DialogService.OpenEnterUserTagNameDialogAsync(dialog, parentDialog: null);
        if (result is null)
        {
            return null;
        }

        // The checkbox choices are remembered only when the dialog returns a value, and they are
        // saved before the result is returned.
        configuration.Options.Current.Update(o =>
        {
            o.AddUserTagIsCategoryChecked = dialog.IsCategoryChecked;
            o.AddUserTagIsNameChecked = dialog.IsNameChecked;
        });
        await configuration.SaveTaggingOptions();

        return result;
    }

    protected override async Task StartEditItemAsync(TagDefinitionViewModel item)
    {
        if (!IsUserTagsTab)
        {
            await base.StartEditItemAsync(item);
            return;
        }

        string category, name;
        UserTagPrefixedName.TryGetCategoryAndOptionalName(item.EditableSubTag, out category, out name);
        // A name that yields no category is edited as a plain name with an empty category.
        if (category is null)
        {
            category = string.Empty;
            name = item.EditableSubTag ?? string.Empty;
        }

        var dialog = new EnterUserTagNameDialogViewModel(
            "Edit " + SingularName,
            category,
            name,
            composedName => GetValidationError(composedName, item),
            _infrastructureBroker,
            _appBroker,
            categorySuggestions: GetExistingCategories());

        string? result = await _infrastructureBroker.DialogService.OpenEnterUserTagNameDialogAsync(dialog, parentDialog: null);
        if (result is null)
        {
            return;
        }

        // If the new name belongs to an archived item, that item's stored entry is deleted first
        // so the rename does not collide with it.
        if (IsArchivingEnabled)
        {
            TagDefinitionViewModel? existing = GetExistingItem(result);
            if (existing is not null && GetIsItemArchived(existing))
            {
                await DeleteItem(existing);
            }
        }

        SetEditedValue(item, result);
        FinishEditItem(item);
    }

    private string[] GetExistingUserTagFullNames()
    {
        // Archived items are included only when IsIncludeArchivesEnabled is set, and
        // GetExistingCategories uses the same rule.
        return AllAvailableItems.Items
            .Where(x => IsIncludeArchivesEnabled || !GetIsItemArchived(x))
            .Select(x => x.EditableSubTag)
            .ToArray();
    }

    private bool IsAssignedToButton(string composedName)
    {
        // Only tags of this hierarchy count, and names are compared ordinally without regard to
        // case.
        return AssignedTags.Any(tag =>
            tag.Category.Model.Id == _tagHierarchy.Model.Id &&
            string.Equals(tag.EditableSubTag, composedName, StringComparison.OrdinalIgnoreCase));
    }

    private string[] GetExistingCategories()
    {
        return UserTagPrefixedName.GetDistinctCategoriesIncludingCategoryOnly(
            AllAvailableItems.Items
                .Where(x => IsIncludeArchivesEnabled || !GetIsItemArchived(x))
                .Select(x => x.EditableSubTag));
    }

    protected override string GetEditValue(TagDefinitionViewModel item) => item.EditableSubTag;

    protected override void SetEditedValue(TagDefinitionViewModel item, string newValue)
    {
        // Unmapped items have no stored entry to rename, so they are left unchanged.
        if (!_tagDefinitionToModelMappings.Any(m => m.vm == item))
        {
            return;
        }

        newValue = newValue?.TrimEnd();
        if (IsUserTagsTab)
        {
            newValue = UserTagPrefixedName.Normalize(newValue)!;
        }

        TagDefinitionGenericModel toUpdate = _tagDefinitionToModelMappings.FirstOrDefault(m => m.vm == item).model!;
        toUpdate.Name = newValue;
        // The store update is started without awaiting it, so the view model is renamed at once
        // and the category options are rebuilt from the new name.
        _dataAggregator.GenericItems.Update(toUpdate.Data);
        item.EditableSubTag = newValue;
        if (IsUserTagsTab)
        {
            RefreshCategoryFilterOptions();
        }
    }

    private void OnAvailableItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        RefreshCategoryFilterOptions();
    }

    private void RefreshCategoryFilterOptions()
    {
        // The selection is captured before the list is replaced so it can be restored by name
        // afterwards.
        string? previouslySelectedName = SelectedCategoryFilter?.Name;

        string[] categories = GetExistingCategories();

        var options = new List<CategoryFilterItem> { CategoryFilterItem.All };
        options.AddRange(categories.Select(CategoryFilterItem.UserDefined));
        CategoryFilterOptions = new AvaloniaList<CategoryFilterItem>(options);

        // Restores the previous category by case-insensitive name, for example "colors" still
        // selects "Colors"; if that category has gone, the filter falls back to All.
        SelectedCategoryFilter = CategoryFilterOptions.FirstOrDefault(o =>
            string.Equals(o.Name, previouslySelectedName, StringComparison.CurrentCultureIgnoreCase))
            ?? CategoryFilterItem.All;
    }

    protected override void AddToResults(IEnumerable<TagDefinitionViewModel> items)
    {
        base.AddToResults(items);

        // Marks the items selected after the base class has added them, so the flag follows
        // membership in the results.
        items.ForEach(td => td.IsSelected = true);
    }

    protected override void RemoveFromResults(IEnumerable<TagDefinitionViewModel> items)
    {
        base.RemoveFromResults(items);

        // Clears the selected flag once the base class has removed the items from the results.
        items.ForEach(td => td.IsSelected = false);
    }
}
