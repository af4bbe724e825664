/*
 * Base view model for one tab of a selection dialog. It loads candidate items into a searchable
 * list and keeps the chosen ones in a result list, moving items between the two through the
 * transfer, toggle, remove and check-all commands. Subclasses supply the item source, lookup by
 * name, creation, display text, filtering and sorting, plus validation and read/write of the value
 * for editable tabs. Initialize must be awaited after construction to fill the available list. The
 * constructor wires the subscriptions that track chosen items and command availability, and all of
 * them are released through _disposables on Dispose.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Client;
using Pelberia.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Utilities;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Selection;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs;

public abstract partial class SelectionTabViewModel<TItem, TEditType> : ReactiveObject, ISelectionTabViewModel, IDisposable, IContextMenuProviderAsync, INotifyDataErrorInfo
    where TItem : class
{
    private const bool AutoTransferEnabled = true;
    /// <summary>
    /// Owns the two child list view models, the reactive commands and every subscription made in
    /// the constructor. Dispose(bool) disposes it once.
    /// </summary>
    protected CompositeDisposable _disposables;

    /// <summary>
    /// Item captured by OnBeginningEdit. ValidateNewValue validates against it and OnEditEnded
    /// writes the edited value back to it, so it must stay set from the start of an edit to its
    /// end.
    /// </summary>
    private TItem _editingItemFromCommand;

    private bool _isIncludeArchivesEnabled;

    private readonly AppBroker _appBroker;
    private readonly InfrastructureBroker _infrastructureBroker;
    protected readonly IMvvmManager _mvvm;
    protected readonly IEventManager _eventsManager;
    protected readonly IAppActionService _appActionService;
    protected readonly IDialogService _dialogService;
    private readonly IOptionsProvider _optionsProvider;

    private TEditType _editingValue;
    /// <summary>
    /// Set by OnEditCanceled and reset by OnBeginningEdit. While it is true, OnEditEnded skips
    /// saving.
    /// </summary>
    private bool _isEditCanceled;
    /// <summary>
    /// Validation messages keyed by property name for INotifyDataErrorInfo. The constructor seeds
    /// the "EditingValue" key, so ValidateNewValue can index it directly.
    /// </summary>
    protected readonly Dictionary<string, List<string>> _errors = new();

    /// <summary>
    /// When true, OnEditEnded clears it and moves the item that was just edited into the results.
    /// </summary>
    private bool _isAddingNewItem;
    private CategoryFilterItem _selectedCategoryFilter = CategoryFilterItem.All;
    private IReadOnlyList<CategoryFilterItem> _categoryFilterOptions = new[] { CategoryFilterItem.All };
    /// <summary>
    /// Visible available items that are also in the results. It is recomputed whenever either
    /// list's proxy collection changes.
    /// </summary>
    private readonly ObservableAsPropertyHelper<ICollection<TItem>> _allAvailableCheckedItems;
    private bool _disposed;

    #region abstract properties

    /// <summary>
    /// Имя в мн. числе в селекторе и превью
    /// </summary>
    public abstract string PluralName { get; }

    /// <summary>
    /// Признак, что в селекторе можно добавлять новые элементы
    /// </summary>
    /// <remarks>Диалог добавления откроется, только если строка поиска не пустая</remarks>
    public abstract bool CanAddNewItems { get; }

    #endregion

    #region abstract methods

    /// <summary>
    /// Возвращает группы, которые нужно выводить в селекторе слева
    /// </summary>
    protected abstract Task<IEnumerable<TItem>> GetAllAvailableItems();

    /// <summary>
    /// Lookup by exact name. A non-null result stops CreateOrUpdate from creating a duplicate and
    /// lets DoAddNewItem pick the existing item instead.
    /// </summary>
    protected abstract TItem? GetExistingItem(string newName);


    /// <summary>
    /// Called only from CreateOrUpdate when no item with that name exists. The returned item is
    /// appended to AllAvailableItems.Items.
    /// </summary>
    protected abstract Task<TItem> CreateNewItem(string newName);

    /// <summary>
    /// Field name passed to UpdateSorting for both lists in the constructor.
    /// </summary>
    protected abstract string GetSortingFieldName();

    /// <summary>
    /// Отобразить коллекцию в тексте
    /// </summary>
    protected abstract string GetDisplayText(TItem item);

    /// <summary>
    /// Subclass search match. It receives the raw search text, including empty text, and is reached
    /// only after the archive rules in FilterItemIncludingBaseRules have let the item through.
    /// </summary>
    protected abstract bool FilterItem(string filterText, TItem teamMember);

    /// <summary>
    /// Return null when the value is valid. editingItem is null when a name for a new item is
    /// validated through AddItemNameValidator.
    /// </summary>
    protected abstract string? GetValidationError(TEditType newValue, TItem editingItem);

    protected abstract TEditType GetEditValue(TItem item);

    protected abstract void SetEditedValue(TItem item, TEditType newValue);

    #endregion

    #region events

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public event EventHandler<EventArgs>? EditEnded;

    /// <summary>
    /// Raises EditEnded, then makes the edited item the only selection in the available list.
    /// </summary>
    protected void FinishEditItem(TItem item) {
        EditEnded?.Invoke(this, EventArgs.Empty);
        AllAvailableItems.SelectedItems.Clear();
        AllAvailableItems.SelectedItems.Add(item);
    }

    #endregion

    #region services

    /// <summary>
    /// True when any property has at least one message. In the shown code only "EditingValue" is
    /// ever filled.
    /// </summary>
    bool INotifyDataErrorInfo.HasErrors => _errors.Any(i => i.Value.Count > 0);

    /// <summary>
    /// ValidateNewValue runs on every assignment, even when RaiseAndSetIfChanged sees an equal
    /// value and raises nothing. Errors are therefore refreshed each time.
    /// </summary>
    public TEditType EditingValue {
        get => _editingValue;
        set {
            this.RaiseAndSetIfChanged(ref _editingValue, value);
            ValidateNewValue(value);
        }
    }

    public ICommand EditCanceledCommand { get; }

    public ICommand BeginningEditCommand { get; }

    public ICommand EditEndedCommand { get; }

    #endregion

    #region Available Items

    /// <summary>
    /// Left-hand list. Its filter is FilterItemIncludingBaseRules, so archive rules apply before
    /// the subclass filter.
    /// </summary>
    public SearchableListFuncViewModel<TItem> AllAvailableItems { get; }
    #endregion

    #region Results

    /// <summary>
    /// Right-hand list. Its Items collection is what GetResult returns.
    /// </summary>
    public ListViewModel<TItem> ResultItems { get; }

    /// <summary>
    /// Both properties are exposed as object sequences for ISelectionTabViewModel and
    /// GetResultGroups.
    /// </summary>
    public IEnumerable<object> Results => ResultItems.ItemsProxy;
    public IEnumerable<object> SelectedResults => ResultItems.SelectedItems;

    #endregion

    #region commands

    public IDelegateCommand<object> RemoveFromResultCommand { get; }

    public IDelegateCommand<object> TransferToResultCommand { get; }

    public IDelegateCommand<object> ToggleSelectionCommand { get; }

    public IDelegateCommand<object> StartEditCommand { get; }
    /// <summary>
    /// Can execute only when exactly one available item is selected and no edit is running.
    /// </summary>
    public IDelegateCommand StartEditSingleSelectedItemCommand { get; }

    public ReactiveCommand<Unit, Unit> AddNewItemCommand { get; }

    #endregion

    #region presentation

    /// <summary>
    /// Text в строке состояния<br />
    /// </summary>
    public virtual int ResultItemsCount => ResultItems.ItemsProxy.Count;

    public virtual string SingularName => PluralName;

    public virtual string PluralGroupName => PluralName;

    public virtual string SingularGroupName => SingularName;

    public string IconResourceName { get; protected init; }

    public virtual bool IsSelectionHeaderVisible => true;

    public bool NoSelectionStyle => IsSelectionHeaderVisible;

    /// <summary>
    /// Имя блока для которого вызывается селектор
    /// </summary>
    public virtual string SelectionHeaderName => PluralName;

    public virtual string AddNewItemDefaultName => "";
    public virtual string AddNewItemDescription => "";

    public virtual CommonSelectionMode SelectionMode => CommonSelectionMode.Single;
    public virtual bool IsTransferEnabled => true;

    /// <summary>
    /// Вывод Edit-box-а
    /// </summary>
    public virtual bool IsEditable => false;

    #endregion

    #region archives

    /// <summary>
    /// Архивация элементов
    /// </summary>
    public virtual bool IsArchivingEnabled => false;

    /// <summary>
    /// Определяет, показывать ли селектор категорий фильтра.
    /// </summary>
    public virtual bool IsCategoryFilterVisible => false;

    /// <summary>
    /// Текущая выбранная категория фильтра.
    /// </summary>
    public CategoryFilterItem SelectedCategoryFilter {
        get => _selectedCategoryFilter;
        set {
            // A null value maps to All, so the filter category is never null.
            if (value == null) {
                value = CategoryFilterItem.All;
            }

            // Returns early on the same value, so reselecting a category does not trigger a
            // refilter.
            if (_selectedCategoryFilter == value) {
                return;
            }

            this.RaiseAndSetIfChanged(ref _selectedCategoryFilter, value);
            // Reruns the filter so the new category applies to items that are already loaded.
            AllAvailableItems.ForceUpdateFilter();
        }
    }

    /// <summary>
    /// Варианты категорий фильтра для селектора.
    /// </summary>
    public IReadOnlyList<CategoryFilterItem> CategoryFilterOptions {
        get => _categoryFilterOptions;
        protected set => this.RaiseAndSetIfChanged(ref _categoryFilterOptions, value);
    }

    /// <summary>
    /// Archives one item through TryArchiveItems, which asks for confirmation first.
    /// </summary>
    public ReactiveCommand<TItem, Unit> ArchiveItemCommand { get; }
    public ICommand ArchiveItemsCommand { get; }


    #endregion

    #region pres

    /// <summary>
    /// Элемент в котором открыт редактор в боксе <see cref="EditingValue"/><br />
    /// Только если возможно редактирование
    /// </summary>
    [Reactive] // это актуально только для Edit box-a имени
    public partial TItem EditingItem { get; set; }

    /// <summary>
    /// Вывод в селекторе элементов, которые находятся не в работе<br />
    /// например архивных <br/>
    /// Если false, то изначально выводим только активные элементы
    /// </summary>
    public bool IsIncludeArchivesEnabled {
        get => _isIncludeArchivesEnabled;
        set {
            // The filter reads this flag only for non-empty search text. The search is rerun so
            // the list reflects the new setting straight away.
            this.RaiseAndSetIfChanged(ref _isIncludeArchivesEnabled, value);
            AllAvailableItems.SearchCommand.Execute(null);
        }
    }

    [Reactive]
    public partial bool IsInitializing { get; set; }

    [Reactive] public partial double VerticalScrollValue { get; set; }

    #endregion

    #region observe and controller logic

    [Reactive]
    public partial bool IsEditing { get; private set; }
    /// <summary>
    /// Getter: false when the header is hidden or nothing is visible; otherwise true only when
    /// every visible item is chosen. For example, with 3 visible items of which all 3 are in the
    /// results, it returns true.
    /// </summary>
    public bool AreAllAvailableItemsChecked {
        get {
            if (!IsSelectionHeaderVisible) return false;

            var all = AllAvailableItems.ItemsProxy.ToList();
            if (all.Count == 0) return false;

            var checkedItems = AllAvailableCheckedItems;
            return checkedItems.Count == all.Count;
        }
        // Setter: true adds every visible item not yet chosen; false removes every chosen visible
        // item. Items hidden by the filter are left alone.
        set {
            var all = AllAvailableItems.ItemsProxy.ToList();
            if (all.Count == 0) return;

            if (value) {
                // Добавляем все элементы
                AddToResults(all.Where(item => !AllAvailableCheckedItems.Contains(item)));
            } else {
                // Убираем все
                RemoveFromResults(all.Where(item => AllAvailableCheckedItems.Contains(item)));
            }
        }
    }

    /// <summary>
    /// The helper holds null until either collection first changes, and the getter turns that into
    /// an empty list.
    /// </summary>
    public ICollection<TItem> AllAvailableCheckedItems => _allAvailableCheckedItems?.Value ?? new List<TItem>();

    #endregion

    #region .ctors

    protected SelectionTabViewModel(AppBroker appBroker, InfrastructureBroker infrastructureBroker, ContextBroker contextBroker) {
        // Created first because the child view models and commands below call DisposeWith on it
        // immediately.
        _disposables = new();
        IsInitializing = true;
        _appBroker = appBroker;
        _infrastructureBroker = infrastructureBroker;
        _mvvm = infrastructureBroker.MvvmManager;
        _eventsManager = infrastructureBroker.EventManager;
        _appActionService = appBroker.AppActionService;
        _dialogService = infrastructureBroker.DialogService;
        _optionsProvider = contextBroker.OptionsProvider;

        AllAvailableItems = new SearchableListFuncViewModel<TItem>(
            FilterItemIncludingBaseRules,
            _mvvm,
            _eventsManager,
            appBroker.Dispatcher).DisposeWith(_disposables);

        ResultItems = new ListViewModel<TItem>(_eventsManager, appBroker.Dispatcher).DisposeWith(_disposables);

        #region SelectedItems

        // Can execute only for TItem arguments while no edit runs. IsEditable is checked inside,
        // so on non-editable tabs the command does nothing.
        StartEditCommand = _mvvm.CreateCommand<object>(async x => {
            if (!IsEditable) return;
            await StartEditItemAsync(x as TItem);
        }, x => x is TItem && !IsEditing);

        StartEditSingleSelectedItemCommand = _mvvm.CreateCommand(async () => {
                if (!IsEditable) return;
                // Index 0 relies on the can-execute rule that exactly one item is selected.
                await StartEditItemAsync(AllAvailableItems.SelectedItems[0]);
            }, () =>
                   AllAvailableItems.SelectedItems.Count is 1 &&

                   !IsEditing);

        ArchiveItemCommand = ReactiveCommand.CreateFromTask<TItem>(DoArchiveItem).DisposeWith(_disposables);

        // The command is enabled when the selection holds at least one item that can be archived
        // and is not archived yet. The condition is reevaluated whenever the selection changes.
        ArchiveItemsCommand = ReactiveCommand.CreateFromTask(DoArchiveSelectedItems,
                Pelberia.Client.ObservableExtensions.ObserveCollectionChanged(AllAvailableItems.SelectedItems).Select(_ => AllAvailableItems.SelectedItems)
                    .StartWith(AllAvailableItems.SelectedItems)
                    .Select(x => x.Any(i => GetCanArchiveItem(i) && !GetIsItemArchived(i)))).DisposeWith(_disposables);

        #endregion

        #region ResulaltedItems

        // Adds the argument only if it is not already in the results, through TryAddItemsToResult.
        TransferToResultCommand =
            _mvvm.CreateCommand<object>(x =>
                {
                    if (!IsTransferEnabled) return;
                    TryAddItemsToResult(new[] { x as TItem });
                }
                , x =>
                      x is TItem

            );
        // Membership in the results decides whether the item is added or removed.
        ToggleSelectionCommand =
            _mvvm.CreateCommand<object>(x =>
                {
                    if (!IsTransferEnabled) return;
                    if (ResultItems.Items.Contains<object>(x))
                        RemoveFromResults(new[] { x as TItem });
                    else
                        AddToResults(new[] { x as TItem });
                }
                , x =>

                      x is TItem

            );
        // Removes the argument only if it is in the results, through TryRemoveItemsFromResult.
        RemoveFromResultCommand =
            _mvvm.CreateCommand<object>(x =>
                {
                    if (!IsTransferEnabled) return;
                    TryRemoveItemsFromResult(new[] { x as TItem });
                }
                , x =>
                      x is TItem

            );

        #endregion

        // Both lists sort by the same subclass field.
        AllAvailableItems.ItemsProxy.UpdateSorting(GetSortingFieldName(), true);
        ResultItems.ItemsProxy.UpdateSorting(GetSortingFieldName(), true);

        // Selection changes on either side re-evaluate the transfer, remove and edit commands.
        Pelberia.Client.ObservableExtensions.ObserveCollectionChanged(AllAvailableItems.SelectedItems).Subscribe(_ => OnAvailableSelectedItemsSelectionChanged())
            .DisposeWith(_disposables);

        Pelberia.Client.ObservableExtensions.ObserveCollectionChanged(ResultItems.SelectedItems).Subscribe(_ => OnResultSelectedItemsSelectionChanged())
            .DisposeWith(_disposables);

        // Adding is enabled only while CanAddNewItems is true and no edit is running.
        AddNewItemCommand = ReactiveCommand.CreateFromTask(DoAddNewItem,
            this.WhenAnyValue(x => x.CanAddNewItems, x => x.IsEditing, (canAddNewItems, isEditing) => canAddNewItems && !isEditing)).DisposeWith(_disposables);

        // Either proxy changing recomputes the visible available items that are in the results, or
        // an empty list when the header is hidden. For example, with A, B and C visible and B and
        // D chosen, the result is {B}.
        _allAvailableCheckedItems = Observable
            .Merge(
                Pelberia.Client.ObservableExtensions.ObserveCollectionChanged(AllAvailableItems.ItemsProxy).Select(_ => Unit.Default),
                Pelberia.Client.ObservableExtensions.ObserveCollectionChanged(ResultItems.ItemsProxy).Select(_ => Unit.Default)
            )
            .Select(_ =>
                IsSelectionHeaderVisible
                    ? AllAvailableItems.ItemsProxy.ToList()
                        .Where(item => ResultItems.Items.ToHashSet().Contains(item))
                        .ToList()
                    : new List<TItem>())
            .ToProperty(this, x => x.AllAvailableCheckedItems, deferSubscription: false);

        // Keeps the check-all box in step with the chosen items.
        this.WhenAnyValue(x => x.AllAvailableCheckedItems)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(AreAllAvailableItemsChecked)))
            .DisposeWith(_disposables);




        // The view drives the edit box through these commands: begin, then optionally cancel, then
        // end.
        EditCanceledCommand = _mvvm.CreateCommand(OnEditCanceled);
        BeginningEditCommand = _mvvm.CreateCommand<TItem>(OnBeginningEdit);
        EditEndedCommand = _mvvm.CreateCommand(OnEditEnded);

        // Re-raises CanExecuteChanged, because the start-edit rules depend on IsEditing.
        this.WhenAnyValue(x => x.IsEditing)
            .Subscribe(_ => {
                StartEditCommand.RaiseCanExecuteChanged();
                StartEditSingleSelectedItemCommand.RaiseCanExecuteChanged();
            })
            .DisposeWith(_disposables);

        _errors.Add("EditingValue", new List<string>());
    }

    private async Task DoArchiveItem(TItem item) {
        await TryArchiveItems(new[] { item });
    }

    /// <summary>
    /// Drops candidates already in the results. When nothing is left it returns before
    /// AddToResults, so no unarchive or notification happens.
    /// </summary>
    private void TryAddItemsToResult(IEnumerable<TItem?> candidates) {
        var itemsToAdd = candidates.Where(i => !this.ResultItems.Items.Contains(i));
        var itemsToAddList = itemsToAdd.ToList();

        if (itemsToAddList.Count == 0) {
            return;
        }

        this.AddToResults(itemsToAddList);
    }

    /// <summary>
    /// Добавление невозможно, если уже все добавлены
    /// </summary>
    private bool CanAddSelectedItemsToResult() {
        return AllAvailableItems.SelectedItems.Any(i => !ResultItems.Items.Contains(i));
    }

    /// <summary>
    /// Keeps only candidates that are in the results. An empty set skips RemoveFromResults and its
    /// notifications.
    /// </summary>
    private void TryRemoveItemsFromResult(IEnumerable<TItem?> candidates) {
        var itemsToRemove = candidates
            .Where(i => ResultItems.Items.Contains(i));
        var itemsToRemoveList = itemsToRemove.ToList();

        if (itemsToRemoveList.Count == 0) {
            return;
        }

        this.RemoveFromResults(itemsToRemoveList);
    }

    /// <summary>
    /// Если нечего удалять, то удаление невозможно
    /// </summary>
    private bool CanRemoveSelectedItemsToResult() {
        return AllAvailableItems.SelectedItems.Any(i => ResultItems.Items.Contains(i));
    }

    private async Task DoAddNewItem() {
        // A null search text is treated as empty.
        var text = AllAvailableItems.SearchText ?? "";

        // If a chosen item already displays exactly this text, nothing happens.
        if (text != "")
            if (ResultItems.Items.FirstOrDefault(x => GetDisplayText(x) == text) is not null)
                return;
        // An existing item with this name is selected and transferred without asking for a name.
        // When archiving applies and that item is archived, the code falls through to the dialog,
        // and CreateOrUpdate restores the item.
        if (text != "") {
            var existingResult = GetExistingItem(text);
            if (existingResult is not null)
                if (!this.IsArchivingEnabled || !this.GetCanArchiveItem(existingResult) || !this.GetIsItemArchived(existingResult)) {
                    this.SelectAndTransfer(existingResult);
                    AllAvailableItems.ClearAndSearchNow();
                    return;
                }
        }

        // A null name means the dialog was cancelled.
        var newName = await AskForName(text);

        if (newName is null) {
            return;
        }

        var newValue = await CreateOrUpdate(newName);

        // The new or restored item is selected and moved to the results, and the search box is
        // cleared.
        SelectAndTransfer(newValue);
        AllAvailableItems.ClearAndSearchNow();
    }

    private async Task<string?> AskForName(string text) {
        return await AskForNewItemNameAsync(text);
    }

    /// <summary>
    /// The search text becomes the suggested name; if it is empty, GetNewItemName supplies one.
    /// AddItemNameValidator checks the input in the dialog.
    /// </summary>
    protected virtual async Task<string?> AskForNewItemNameAsync(string text) {
        var defaultName = text.OrDefaultIfNullOrEmpty(GetNewItemName());
        var viewModel = new EnterNameDialogViewModel($"New {SingularName}", defaultName, string.Empty, AddItemNameValidator, _infrastructureBroker, _appBroker);
        return await this._infrastructureBroker.DialogService.OpenEnterNameDialogAsync(viewModel);
    }

    /// <summary>
    /// The base version only records the item whose name box should open.
    /// </summary>
    protected virtual Task StartEditItemAsync(TItem item) {
        EditingItem = item;
        return Task.CompletedTask;
    }

    /// <summary>
    /// A new item is created and appended to the available list. An existing item is returned as
    /// is, or first unarchived with the current UTC time if it is archived.
    /// </summary>
    internal async Task<TItem> CreateOrUpdate(string name) {
        var existingItem = GetExistingItem(name);
        if (existingItem is null) {
            var newValue = await CreateNewItem(name);
            AllAvailableItems.Items.Add(newValue);
            return newValue;
        } else {
            if (this.IsArchivingEnabled && this.GetCanArchiveItem(existingItem) && this.GetIsItemArchived(existingItem)) {
                await this.UpdateItem(existingItem, newIsArchivedState: false, newLastDateUse: DateTime.UtcNow);
            }
            return existingItem;
        }
    }

    /// <summary>
    /// Null is ignored. Otherwise the item becomes the only selection and goes through
    /// TransferToResultCommand, which does nothing when transfer is off or the item is already
    /// chosen.
    /// </summary>
    private void SelectAndTransfer(TItem? item) {
        if (item is null) {
            return;
        }

        AllAvailableItems.SelectedItems.Clear();
        AllAvailableItems.SelectedItems.Add(item);
        TransferToResultCommand.Execute(item);
    }

    /// <summary>
    /// Validates the name as an edit value with no editing item. The cast through object succeeds
    /// only when TEditType can hold a string, such as string or object; any other type raises
    /// InvalidCastException.
    /// </summary>
    private string? AddItemNameValidator(string name) {
        if (typeof(TEditType) == typeof(string)) {
            return GetValidationError((TEditType)(object)name, null);
        }

        return GetValidationError((TEditType)(object)name, null);
    }

    protected string? ValidateNewItemName(string name) {
        return this.AddItemNameValidator(name);
    }

    /// <summary>
    /// Tries "New X", then "New X (2)", "New X (3)" and so on. A name is free only if
    /// GetExistingItem finds nothing and no chosen item displays it. For example, if "New Tag"
    /// exists, the result is "New Tag (2)".
    /// </summary>
    protected string GetNewItemName() {
        for (ulong suffix = 1; ; suffix++) {
            var newName =
                $"New {SingularName}{(suffix == 1 ? "" : $" ({suffix})")}";

            if (GetExistingItem(newName) is null &&
                ResultItems.Items.All(x => GetDisplayText(x) != newName)) {
                return newName;
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// A non-TItem argument reaches GetDisplayText as null.
    /// </summary>
    string ISelectionTabViewModel.GetDisplayText(object item) {
        return GetDisplayText(item as TItem);
    }

    /// <summary>
    /// "Selected" here means the item is in the results.
    /// </summary>
    bool ISelectionTabViewModel.GetIsSelected(object item) {
        return ResultItems.Items.Contains<object>(item);
    }

    /// <summary>
    /// With archiving on and an empty search, archivable archived items are hidden. With a search
    /// text, archived items are hidden unless IsIncludeArchivesEnabled is set. Items that pass then
    /// go to the subclass filter.
    /// </summary>
    private bool FilterItemIncludingBaseRules(string filterText, TItem item) {
        if (this.IsArchivingEnabled) {
            if (string.IsNullOrEmpty(filterText)) {
                // показываем только активные
                if (this.GetCanArchiveItem(item) && this.GetIsItemArchived(item)) {
                    return false;
                }
            } else {
                if (!this.IsIncludeArchivesEnabled && this.GetIsItemArchived(item)) {
                    return false;
                }
            }
        }

        return FilterItem(filterText, item);
    }

    /// <summary>
    /// Distinct drops duplicates by default equality. The items are added in one batch with
    /// notifications suspended.
    /// </summary>
    public virtual async Task Initialize() {
        var allAvailableItems = (await GetAllAvailableItems()).Distinct();

        using (AllAvailableItems.Items.SuspendNotifications()) {
            AllAvailableItems.Items.AddRange(allAvailableItems);
        }
    }

    protected virtual void AddToResults(IEnumerable<TItem?> items) {
        // Materialized once so the add and the archive check enumerate the same items.
        items = items.ToList();
        using (ResultItems.Items.SuspendNotifications()) {
            ResultItems.Items.Add(items);
        }

        // Archived items among them are unarchived without awaiting, and failures are only logged.
        if (this.IsArchivingEnabled) {
            foreach (var item in items.Where(i => this.GetCanArchiveItem(i) && this.GetIsItemArchived(i))) {
                this.UpdateItems(items, newIsArchivedState: false, newLastDateUse: DateTime.UtcNow).Forget(ex => {
                    Log.Error(ex, "UpdateItems failed");
                });
            }
        }

        OnSelectionChanged();
    }

    protected virtual void RemoveFromResults(IEnumerable<TItem?> items) {
        using (ResultItems.Items.SuspendNotifications()) {
            ResultItems.Items.Remove(items);
        }

        OnSelectionChanged();
    }

    /// <summary>
    /// Refreshes the result count and re-evaluates the commands that depend on membership.
    /// </summary>
    protected virtual void OnSelectionChanged() {
        this.RaisePropertyChanged(nameof(ResultItemsCount));
        this.InvalidateCommands(RemoveFromResultCommand, TransferToResultCommand, StartEditSingleSelectedItemCommand);
    }

    protected virtual void OnAvailableSelectedItemsSelectionChanged() {
        this.InvalidateCommands(RemoveFromResultCommand, TransferToResultCommand, StartEditSingleSelectedItemCommand);
    }

    protected virtual void OnResultSelectedItemsSelectionChanged() {
        this.InvalidateCommands(RemoveFromResultCommand, TransferToResultCommand, StartEditSingleSelectedItemCommand);
    }

    /// <summary>
    /// Returns a new array from the full result collection, not from the filtered proxy.
    /// </summary>
    public TItem[] GetResult() {
        return ResultItems.Items.ToArray();
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The _disposed flag turns repeated calls into no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
        if (!_disposed) {
            if (disposing) {
                _disposables.Dispose();
            }

            _disposed = true;
        }
    }

    object[] ISelectionTabViewModel.GetResult() {
        var result = ResultItems.Items.ToArray();
        return result;
    }

    #region архив

    /// <summary>
    /// The selection is copied before the await, so changes during the confirmation dialog do not
    /// alter the batch.
    /// </summary>
    private async Task DoArchiveSelectedItems() {
        await TryArchiveItems(AllAvailableItems.SelectedItems.ToList());
    }

    /// <summary>
    /// Does nothing unless archiving is enabled. It keeps only archivable, not yet archived
    /// candidates, asks for confirmation, archives them, then reruns the search so they leave the
    /// empty-search view.
    /// </summary>
    private async Task TryArchiveItems(IEnumerable<TItem> candidates) {
        if (!IsArchivingEnabled) {
            return;
        }

        var itemsToArchive = candidates
            .Where(selectedItem => GetCanArchiveItem(selectedItem) && !GetIsItemArchived(selectedItem))
            .ToList();

        if (itemsToArchive.Count == 0) {
            //  все уже архивировано повторно они не попадут
            return;
        }

        if (!await ShowConfirmArchiveDialog(itemsToArchive.Count)) {
            return;
        }

        await UpdateItems(itemsToArchive, newIsArchivedState: true, newLastDateUse: DateTime.UtcNow);

        // чтобы список перерисовался и наши пошли на архивное место
        AllAvailableItems.SearchCommand.Execute(null);
    }

    /// <summary>
    /// The title uses the singular name for one item and the plural name otherwise; for example, 3
    /// items give PluralGroupName. The result is a button index, and a null result counts as
    /// cancel.
    /// </summary>
    private async Task<bool> ShowConfirmArchiveDialog(int itemsToArchiveCount) {
        var groupOrGroupsName = itemsToArchiveCount > 1
            ? PluralGroupName
            : SingularGroupName;

        string[] buttons = { "OK", "Cancel" };
        var result = await _dialogService.MessageBoxAsync($"Hide {groupOrGroupsName}",
            string.Format(Strings.ConfirmArchiveItemsMessage_Format, SingularGroupName, PluralGroupName),
            buttons, format: MessageContentFormat.PlainText);

        return result is not null && buttons[result.Value] == "OK";
    }

    /// <summary>
    /// By default every item can be archived.
    /// </summary>
    protected virtual bool GetCanArchiveItem(TItem item) {
        return true;
    }

    /// <summary>
    /// The base version throws, so a subclass with IsArchivingEnabled true must override it,
    /// together with UpdateItems and DeleteItem.
    /// </summary>
    protected virtual bool GetIsItemArchived(TItem item) {
        throw new NotImplementedException("If IsArchivingEnabled is true, then you have to implement this!");
    }

    /// <summary>
    /// Routes a single item through UpdateItems.
    /// </summary>
    protected virtual Task UpdateItem(TItem item, bool newIsArchivedState, DateTime newLastDateUse) {
        return UpdateItems(new[] { item }, newIsArchivedState, newLastDateUse);
    }

    protected virtual Task UpdateItems(IEnumerable<TItem> items, bool newIsArchivedState, DateTime newLastDateUse) =>
        throw new NotImplementedException("If IsArchivingEnabled is true, then you have to implement this!");

    protected virtual Task DeleteItem(TItem item) {
        throw new NotImplementedException("If IsArchivingEnabled is true, then you have to implement this!");
    }

    #endregion

    #region context menu

    /// <summary>
    /// Returns a list of extended actions for the selected items.
    /// </summary>
    public virtual Task<IEnumerable<ContextMenuItemViewModel>> GetMenuItems() {
        // By default the menu has no extra items. GetCanShowMenu requires at least one selected
        // item.
        return Task.FromResult(Enumerable.Empty<ContextMenuItemViewModel>());
    }

    /// <summary>
    /// Determines whether the menu can be shown.
    /// </summary>
    public virtual Task<bool> GetCanShowMenu() {
        return Task.FromResult(AllAvailableItems.SelectedItems.Any());
    }

    #endregion

    #region editbox

    /// <summary>
    /// Replaces the previous message for EditingValue and raises ErrorsChanged on every call, even
    /// if the message is unchanged.
    /// </summary>
    private void ValidateNewValue(TEditType value) {
        _errors["EditingValue"].Clear();

        var message = GetValidationError(value, _editingItemFromCommand);
        if (message is not null) {
            _errors["EditingValue"].Add(message);
        }

        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("EditingValue"));
    }

    /// <summary>
    /// Skipped when the edit was cancelled. With archiving on and string values, an archived item
    /// that already has the new name is deleted without awaiting before the value is written.
    /// </summary>
    private void OnEditEnded() {
        try {
            if (!_isEditCanceled) {
                // Check for name conflict between active and archived items
                if (this.IsArchivingEnabled && typeof(TEditType) == typeof(string)) {
                    var existingItem = this.GetExistingItem(EditingValue?.ToString() ?? string.Empty);

                    if (existingItem is not null && this.GetIsItemArchived(existingItem)) {
                        _ = this.DeleteItem(existingItem);
                    }
                }

                SetEditedValue(_editingItemFromCommand, EditingValue);

                FinishEditItem(_editingItemFromCommand);

                if (_isAddingNewItem) {
                    _isAddingNewItem = false;
                    TransferToResultCommand.Execute(_editingItemFromCommand);
                }
            }
        } finally {
            // Resets IsEditing even if a step throws, so the start-edit and add commands become
            // available again.
            IsEditing = false;
        }
    }

    /// <summary>
    /// Warning - метод и весь суррогат открытия восбще говоря ассинхронный
    /// </summary>
    private void OnBeginningEdit(TItem editingItem) {
        // IsEditing is set first so the start-edit commands disable. The EditingValue setter then
        // validates the loaded value against the captured item.
        IsEditing = true;
        _isEditCanceled = false;
        _editingItemFromCommand = editingItem;
        EditingValue = GetEditValue(_editingItemFromCommand);
    }

    private void OnEditCanceled() {
        _isEditCanceled = true;
    }

    /// <summary>
    /// A null name becomes an empty key, which is never seeded, so it returns null. "EditingValue"
    /// returns the live message list.
    /// </summary>
    IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName) {
        propertyName ??= string.Empty;

        if (!_errors.TryGetValue(propertyName, out var value)) {
            return null;
        }

        return value;
    }

    #endregion

    #region SelectionTabResultGroup

    /// <summary>
    /// The tab reports one result group made of its own name, icon, results and selected results.
    /// </summary>
    public SelectionTabResultGroup[] GetResultGroups() {
        return new[] { new SelectionTabResultGroup(this, this.PluralName, this.IconResourceName, this.Results, this.SelectedResults) };
    }

    #endregion

    #endregion
}
