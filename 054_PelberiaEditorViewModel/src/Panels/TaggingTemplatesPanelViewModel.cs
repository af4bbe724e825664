using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Events;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Folders;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// The panel listing the user's tagging templates, a row per template of the repository; the
/// team's templates load when the edits lists do (after sign-in, View > Refresh).
/// </summary>
public class TaggingTemplatesPanelViewModel : PanelBaseViewModel<TaggingTemplateRowViewModel>, IDragDropTarget<ItemsSelectionData<TaggingTemplateRowViewModel>>
{
    public TaggingTemplatesPanelViewModel(PanelPlacement placement, AppBroker appBroker, InfrastructureBroker infrastructureBroker,
        ITaggingTemplateRepository taggingTemplateRepository, TaggingViewModel tagging, IOpenTaggingPaneService openTaggingPaneService,
        LayoutOptionsViewModel layoutOptions, DataBroker dataBroker)
        : base(placement, appBroker, infrastructureBroker)
    {
        LayoutOptions = layoutOptions;
        _folderService = new TaggingTemplatesFolderService(dataBroker.DataProvider, dataBroker.DataAggregator);
        AddNewFolderCommand = new AsyncCommand(DoAddNewFolder);
        DeleteFolderCommand = new AsyncCommand(DoDeleteFolder, () => TaggingTemplatesFolders?.SelectedFolder?.CanDelete ?? false);
        // As in the edits panels: a folder's own add button adds under it, and a rename in the tree is saved.
        TaggingTemplatesFolders = new TaggingTemplatesFoldersViewModel("Tagging Templates Folders", _folderService,
            new FolderViewModelFactory(null, null, folderViewModel =>
            {
                folderViewModel.SelectAndExecuteAddNewFolderCommand = ReactiveCommand.Create(() =>
                {
                    TaggingTemplatesFolders.SelectedFolder = folderViewModel;
                    AddNewFolderCommand.ExecuteIfCan();
                });
                folderViewModel.WhenAnyValue(x => x.Name).Skip(1).SubscribeAsync(async folderName =>
                {
                    await _folderService.RenameFolder(folderViewModel.Id, folderName);
                    TaggingTemplatesFolders.SelectedFolder = TaggingTemplatesFolders.GetFolder(folderViewModel.Id);
                }).DisposeWith(Disposables);
            }), [], new TaggingTemplateRowViewModelDropHandler<TaggingTemplateRowViewModel>())
        {
            AddNewFolderCommand = AddNewFolderCommand,
            DeleteFolderCommand = DeleteFolderCommand,
        };
        // The folders pane's trash button follows the picked folder.
        TaggingTemplatesFolders.RefreshEditsRequested.Subscribe(_ => this.InvalidateCommand(DeleteFolderCommand)).DisposeWith(Disposables);
        Header.Title = "Tagging Templates";
        taggingTemplateRepository.Connect()
            .RemoveKey()
            .PopulateInto(ItemsSourceList)
            .DisposeWith(Disposables);
        EventManager.GetEvent<RefreshEditsEvent>()
            .SubscribeAsync(async _ =>
            {
                IsLoading = true;
                await tagging.LoadTemplatesAsync();
                await _folderService.LoadTaggingTemplatesFolders();
                IsLoading = false;
            }, ThreadOption.UIThread, filter: args => args.EditType is null)
            .DisposeWith(Disposables);
        FilterCommand = infrastructureBroker.MvvmManager.CreateCommand(DoFilter);
        OpenSelectedTemplateInEditor = ReactiveCommand.Create(() =>
        {
            if (SelectedTemplateTableRow is { } row)
            {
                tagging.FocusOrOpenTemplate(row.DocumentRef);
            }
        });
        AddNewEntryCommand = ReactiveCommand.Create(() => openTaggingPaneService.OpenTaggingPane(
            new OpenTaggingParameters(OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum.CreateNew, null)));
        DeleteEntryCommand = ReactiveCommand.CreateFromTask(() => tagging.DeleteTemplatesAsync(SelectedItems.ToList()),
            this.WhenAnyValue(x => x.SelectedItems.Count, count => count > 0));
        _tagging = tagging;
        OpenTemplateAtUpperLeftCommand = ReactiveCommand.Create(() => OpenSelectedTemplateAt(PanelPlacement.TopLeftBottom));
        OpenTemplateAtUpperRightCommand = ReactiveCommand.Create(() => OpenSelectedTemplateAt(PanelPlacement.TopRight));
        OpenTemplateAtBottomLeftCommand = ReactiveCommand.Create(() => OpenSelectedTemplateAt(PanelPlacement.BottomLeft));
        OpenTemplateAtBottomRightCommand = ReactiveCommand.Create(() => OpenSelectedTemplateAt(PanelPlacement.BottomRight));
        OpenTemplateInNewWindowCommand = ReactiveCommand.Create(() => OpenSelectedTemplateAt(PanelPlacement.Undocked));
        // The toggles follow the selected template's open panes.
        tagging.ConnectToOpenedTemplates().Select(_ => Unit.Default)
            .Merge(this.WhenAnyValue(x => x.SelectedTemplateTableRow).Select(_ => Unit.Default))
            .Subscribe(_ => this.RaisePropertyChanged(nameof(IsTopLeftOpen), nameof(IsTopRightOpen), nameof(IsBottomLeftOpen),
                nameof(IsBottomRightOpen), nameof(IsExternalOpen)))
            .DisposeWith(Disposables);
    }

    private readonly TaggingViewModel _tagging;

    /// <summary>The folders pane's tree of template folders.</summary>
    public TaggingTemplatesFoldersViewModel TaggingTemplatesFolders { get; }

    /// <summary>The folders' and the preview's split pane widths and expanded states.</summary>
    public LayoutOptionsViewModel LayoutOptions { get; }

    public Pelberia.Editor.ViewModel.Dialogs.IInfoDialogProvider InfoDialogProvider => AppBroker.InfoDialogProvider;

    public Pelberia.Editor.ViewModel.Dialogs.IInfoBubbleProvider InfoBubbleProvider => AppBroker.InfoBubbleProvider;

    /// <summary>The search box keeps, as the edits lists' do, the templates with a word starting with its text.</summary>
    public ICommand FilterCommand { get; }

    protected override Func<TaggingTemplateRowViewModel, bool> GetFilter() =>
        row => string.IsNullOrEmpty(FilterText) || (row.Title ?? string.Empty).AnyWordStartsWith(FilterText);

    private readonly TaggingTemplatesFolderService _folderService;

    /// <summary>The folders pane's add and delete buttons.</summary>
    public IDelegateCommand AddNewFolderCommand { get; }

    public IDelegateCommand DeleteFolderCommand { get; }

    private async Task DoAddNewFolder()
    {
        var name = await DialogService.OpenEnterFolderNameDialogAsync("Add Tagging Templates Folder", true);
        if (name is not null)
        {
            var folderId = await _folderService.AddTaggingTemplatesFolder(name, TaggingTemplatesFolders.SelectedFolder?.Id);
            TaggingTemplatesFolders.GetFolder(folderId)?.ExpandAllParents();
        }
    }

    private async Task DoDeleteFolder()
    {
        var folderId = TaggingTemplatesFolders.GetSelectedFolderModelId();
        if (folderId is null
            || !await DialogService.ConfirmDialogAsync(Strings.DeleteFolderConfirmTitle, Strings.DeleteFolderConfirmMessage, null, true))
        {
            return;
        }

        // The selection moves to the parent once the folder is gone (a top folder's selection clears).
        var parent = TaggingTemplatesFolders.SelectedFolder!.Parent;
        if (await _folderService.DeleteTaggingTemplateFolder(folderId) && parent.HasValue)
        {
            TaggingTemplatesFolders.SelectedFolder = parent.Value;
        }
    }

    /// <summary>
    /// The tool bar's placement buttons open the selected template in a tagging pane of that area
    /// (the left column, the top right, bottom left or bottom right area) or in a window of its own;
    /// a template already open there comes to the front.
    /// </summary>
    public ICommand OpenTemplateAtUpperLeftCommand { get; }

    public ICommand OpenTemplateAtUpperRightCommand { get; }

    public ICommand OpenTemplateAtBottomLeftCommand { get; }

    public ICommand OpenTemplateAtBottomRightCommand { get; }

    public ICommand OpenTemplateInNewWindowCommand { get; }

    /// <summary>
    /// Whether the selected template is open in that area or in a window, as the tool bar's toggles show.
    /// </summary>
    public bool IsTopLeftOpen => IsSelectedTemplateOpenAt(PanelPlacement.TopLeftBottom);

    public bool IsTopRightOpen => IsSelectedTemplateOpenAt(PanelPlacement.TopRight);

    public bool IsBottomLeftOpen => IsSelectedTemplateOpenAt(PanelPlacement.BottomLeft);

    public bool IsBottomRightOpen => IsSelectedTemplateOpenAt(PanelPlacement.BottomRight);

    public bool IsExternalOpen => IsSelectedTemplateOpenAt(PanelPlacement.Undocked);

    private bool IsSelectedTemplateOpenAt(PanelPlacement placement) => GetSelectedTemplateOpenAt(placement) is not null;

    private TaggingTemplateViewModel? GetSelectedTemplateOpenAt(PanelPlacement placement) => SelectedTemplateTableRow is { } row
        ? _tagging.OpenTemplates.FirstOrDefault(x => x.HasTemplateId(row.DocumentRef.Id) && x.Placement == placement)
        : null;

    private void OpenSelectedTemplateAt(PanelPlacement placement)
    {
        if (SelectedTemplateTableRow is not { } row)
        {
            return;
        }

        if (GetSelectedTemplateOpenAt(placement) is { } open)
        {
            if (open.ParentGroup is { } group)
            {
                group.SelectedPanel = open;
            }
            else if (open.ParentDialogViewModel is { } window)
            {
                // The dialog service brings a template's window already open forward.
                DialogService.NavigateTo(() => window);
            }
        }
        else
        {
            _tagging.OpenTemplate(row.DocumentRef.Id, row.DocumentRef.Title, placement);
        }
    }

    /// <summary>
    /// The tool bar's add button: a new template in a tagging pane, as File > New > Tagging template.
    /// </summary>
    public ICommand AddNewEntryCommand { get; }

    /// <summary>
    /// The tool bar's trash button: the picked templates are deleted once confirmed.
    /// </summary>
    public ICommand DeleteEntryCommand { get; }

    /// <summary>
    /// The grid's current row, which a double click or Enter opens in a tagging pane.
    /// </summary>
    public TaggingTemplateRowViewModel? SelectedTemplateTableRow
    {
        get => _selectedTemplateTableRow;
        set => this.RaiseAndSetIfChanged(ref _selectedTemplateTableRow, value);
    }

    private TaggingTemplateRowViewModel? _selectedTemplateTableRow;

    public ICommand OpenSelectedTemplateInEditor { get; }

    /// <summary>
    /// The rows the panel's grid shows.
    /// </summary>
    public ListProxy<TaggingTemplateRowViewModel> DisplayedRowsView => ItemsProxy;

    protected override void OnSelectedItemsChanged()
    {
    }

    // The grid's rows drag behaviour starts its drags here, as the edits lists do: the picked rows go to the folders pane's drop handler.
    public ItemsSelectionData<TaggingTemplateRowViewModel> GetDragData(DragData? data = null) => new(SelectedItems.ToArray(), GetDescriptor());

    public bool CanInitiateDragging(InitiateDraggingData data) => SelectedItems.Any();

    bool IDragDropTarget<ItemsSelectionData<TaggingTemplateRowViewModel>>.CanAcceptDrop(ItemsSelectionData<TaggingTemplateRowViewModel> draggedData, DropData? dropData) => false;

    Task IDragDropTarget<ItemsSelectionData<TaggingTemplateRowViewModel>>.AcceptDrop(DropData dropData, ItemsSelectionData<TaggingTemplateRowViewModel> data) => Task.CompletedTask;
}
