/*
 * Backs a dialog that gathers files and options for creating an edit: a create action from
 * CreateActions, a panel placement, an edit name and a file list that can be pruned and reordered
 * by drag and drop. Items live in FilesSource, a DynamicData source list whose changes flow into
 * the read-only Files collection. HasFiles and HasMultipleFiles are derived from Files on the UI
 * thread. Those flags, with EditName, drive the validation rules, the remove command's enabled
 * state and the accept command's refresh. Removing or dropping files can rewrite EditName when the
 * name had been taken from an affected file's description.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Resources;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.States;
using System.Reactive.Disposables;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class CreateEditWithSelectionDialogViewModel : DialogValidationViewModel,
                                                      IDragDropTarget<ItemsSelectionData<SelectableItemViewModel>>
{
    private readonly ObservableAsPropertyHelper<bool> _hasFiles;

    private readonly ObservableAsPropertyHelper<bool> _hasMultipleFiles;

    private IValidationState _selectedFilesValidationState = ValidationState.Valid;

    private CreateEditWithSelectionAction _selectedCreateAction;

    private PanelPlacement _selectedPlacement;

    private string _editName;

    private SelectableItemViewModel? _selectedFile;

    public CreateEditWithSelectionDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker,
        IScopeAccessProvider scopeAccessProvider, IEnumerable<SelectableItemViewModel>? preselectedSelectableItemViewModels)
        : base(infrastructureBroker, appBroker)
    {
        // A timeline (team source edit) is offered only when the scope may manage source edits; a
        // custom edit is always available.
        CreateActions = scopeAccessProvider.ManageSourceEdits
            ? [CreateEditWithSelectionAction.CreateTimeline, CreateEditWithSelectionAction.CreateCustomEdit]
            : [CreateEditWithSelectionAction.CreateCustomEdit];

        // FilesSource is the only place items are added, removed or moved. Files is the bound
        // read-only view of it, so UI and index lookups use Files.
        FilesSource = new SourceList<SelectableItemViewModel>();
        FilesSource.Connect().Bind(out var files).Subscribe().DisposeWith(Disposables);
        Files = files;

        // Recomputed on every collection change of Files, so the flag follows additions, removals
        // and drops without manual notification.
        _hasFiles = Files.GetCollectionChangedObservable()
            .ObserveOnUI().Select(_ => Files.Any())
            .ToProperty(this, o => o.HasFiles)
            .DisposeWith(Disposables);

        _hasMultipleFiles = Files.GetCollectionChangedObservable()
            .ObserveOnUI().Select(_ => Files.Count > 1)
            .ToProperty(this, o => o.HasMultipleFiles)
            .DisposeWith(Disposables);

        // A null preselection leaves the list empty, and the name then falls back to the untitled
        // text.
        if (preselectedSelectableItemViewModels != null)
        {
            FilesSource.AddRange(preselectedSelectableItemViewModels);
        }

        // The name is prefilled only when there is exactly one file with a description. For
        // example, a single file described "Intro" gives "Intro", while two files or one without a
        // description give Strings.UntitledText.
        EditName = Files.Count == 1 && !string.IsNullOrEmpty(Files[0].Description)
            ? Files[0].Description
            : Strings.UntitledText;

        SelectedFile = Files.FirstOrDefault();

        SetSelectedPlacementCommand =
            ReactiveCommand.Create<PanelPlacement>(DoSetSelectedPlacement)
                .DisposeWith(Disposables);

        // The command is enabled only while more than one file is listed, so the last remaining
        // file cannot be removed through it.
        RemoveFileViewModelCommand =
            ReactiveCommand.Create<SelectableItemViewModel>(DoRemoveSelectedFileViewItem,
                    this.WhenAnyValue(vm => vm.HasMultipleFiles))
                .DisposeWith(Disposables);

        // AcceptCommand is refreshed whenever the name or file presence changes, so its enabled
        // state follows the validation inputs. The null check covers a command that has not been
        // created.
        this.WhenAnyValue(o => o.EditName, o => o.HasFiles).Subscribe(_ =>
        {
            AcceptCommand?.RaiseCanExecuteChanged();
        }).DisposeWith(Disposables);

        // The name is required only while files exist. With files and a name of "   ", the rule
        // reports "Edit Name is required". With no files, any name passes here and the Files rule
        // below reports instead.
        this.ValidationRule(
            viewModel => viewModel.EditName,
            this.WhenAnyValue(o => o.EditName, o => o.HasFiles, (edtName, hasFiles) => (edtName, hasFiles))
                .Select(x =>
                {
                    if (x.hasFiles && string.IsNullOrWhiteSpace(x.edtName))
                    {
                        IValidationState state = new ValidationState(false, "Edit Name is required");
                        return state;
                    }

                    return ValidationState.Valid;
                })).DisposeWith(Disposables);

        // Flags Files as "Required" whenever the list is empty.
        this.ValidationRule(
            viewModel => viewModel.Files,
            this.WhenAnyValue(o => o.HasFiles),
            _ => HasFiles,
            _ => "Required").DisposeWith(Disposables);

        OnFilesItemsChanged();
    }

    public List<CreateEditWithSelectionAction> CreateActions { get; init; }

    public CreateEditWithSelectionAction SelectedCreateAction
    {
        set => this.RaiseAndSetIfChanged(ref _selectedCreateAction, value);
        get => _selectedCreateAction;
    }

    public bool HasFiles => _hasFiles.Value;

    public bool HasMultipleFiles => _hasMultipleFiles.Value;

    public string EditName
    {
        set => this.RaiseAndSetIfChanged(ref _editName, value);
        get => _editName;
    }

    public SelectableItemViewModel SelectedFile
    {
        set => this.RaiseAndSetIfChanged(ref _selectedFile, value);
        get => _selectedFile;
    }

    public ReadOnlyObservableCollection<SelectableItemViewModel> Files { get; }

    public SourceList<SelectableItemViewModel> FilesSource { get; }

    public ReactiveCommand<SelectableItemViewModel, Unit> RemoveFileViewModelCommand { get; }

    public IValidationState SelectedFilesValidationState
    {
        set => this.RaiseAndSetIfChanged(ref _selectedFilesValidationState, value);
        get => _selectedFilesValidationState;
    }

    /// <summary>
    /// Closing through the base Accept happens only when CanAccept allows it, so an invalid dialog
    /// stays open.
    /// </summary>
    public override void Accept()
    {
        if (CanAccept())
        {
            base.Accept();
        }
    }

    public PanelPlacement SelectedPlacement
    {
        set => this.RaiseAndSetIfChanged(ref _selectedPlacement, value);
        get => _selectedPlacement;
    }

    public ReactiveCommand<PanelPlacement, Unit> SetSelectedPlacementCommand { get; }

    private void DoSetSelectedPlacement(PanelPlacement panelPlacement)
    {
        if (SelectedPlacement == panelPlacement)
        {
            return;
        }

        SelectedPlacement = panelPlacement;
    }

    /// <summary>
    /// The description is read before removal so it can still be compared with EditName once the
    /// item is gone.
    /// </summary>
    private void DoRemoveSelectedFileViewItem(SelectableItemViewModel? viewModel)
    {
        if (viewModel == null)
        {
            return;
        }

        var description = viewModel.Description;
        FilesSource.Remove(viewModel);
        // Selection moves to the new first file, or to null when the list is empty.
        SelectedFile = Files.FirstOrDefault();
        // If the name had been taken from the removed file, it follows the new first file. For
        // example, removing "Intro" while EditName is "Intro" and "Outro" remains gives "Outro",
        // or an empty string if nothing remains.
        if (description == EditName)
        {
            EditName = SelectedFile?.Description ?? string.Empty;
        }

        OnFilesItemsChanged();
    }
    private void OnFilesItemsChanged()
    {
        this.RaisePropertyChanged(nameof(Files));

        ValidateSelectedFiles();
    }
    private void ValidateSelectedFiles()
    {
        SelectedFilesValidationState = new ValidationState(true, string.Empty);
        var message = "";
        if (!string.IsNullOrEmpty(message))
        {
            IValidationState state = new ValidationState(false, message);
            SelectedFilesValidationState = state;
        }
        else
        {
            SelectedFilesValidationState = ValidationState.Valid;
        }
    }

    /// <summary>
    /// Maps the dragged list indexes back to items in Files, so each index must be valid for Files
    /// at drag time. Any other kind of drag data throws ArgumentException.
    /// </summary>
    ItemsSelectionData<SelectableItemViewModel> IDragDropTarget<ItemsSelectionData<SelectableItemViewModel>>.
        GetDragData(DragData data)
    {
        if (data is ItemsListDragData listDragData)
        {
            return new ItemsSelectionData<SelectableItemViewModel>(
                listDragData.Indexes.Select(index => Files[index]).ToArray(),
                PanelDescriptor.None);
        }

        throw new ArgumentException($"Drag data has to be {typeof(ItemsListDragData)}");
    }

    bool IDragDropTarget<ItemsSelectionData<SelectableItemViewModel>>.CanInitiateDragging(InitiateDraggingData data)
    {
        return true;
    }

    /// <summary>
    /// A drop is allowed only when the dragged data carries at least one item.
    /// </summary>
    bool IDragDropTarget<ItemsSelectionData<SelectableItemViewModel>>.CanAcceptDrop(
        ItemsSelectionData<SelectableItemViewModel> draggedData, DropData dropData)
    {
        return draggedData.Items is { } && draggedData.Items.Any();
    }

    Task IDragDropTarget<ItemsSelectionData<SelectableItemViewModel>>.AcceptDrop(
        DropData dropData, ItemsSelectionData<SelectableItemViewModel> data)
    {
        // A null drop position or an empty payload is ignored and completes at once without
        // changes.
        var draggingItems = data?.Items;
        if (dropData == null || draggingItems is not { } ||
            !draggingItems.Any())
        {
            return Task.CompletedTask;
        }

        // The drop position is worked out against the current Files, with Files.Count as the end
        // position, before any items are removed.
        var index = OrderingHelper.GetDropIndex(Files, dropData, Files.Count);
        var insertIndex = index.EffectivePosition;
        // When dropping at the top, the name follows the first dragged item, but only if it
        // currently equals the first file's description. This keeps a name taken from the leading
        // file tied to whichever file leads after the move.
        if (insertIndex == 0)
        {
            if (Files.FirstOrDefault()?.Description == EditName)
            {
                EditName = data.Items.FirstOrDefault()?.Description ?? string.Empty;
            }
        }

        // Removing the dragged items first shifts every later position down by one for each
        // removed item before it, so a forward move needs that many less; e.g. an item at 1
        // dropped at position 3 ends up inserted at 2. Every dragged item's index is checked.
        var removedBefore = data.Items.Count(item =>
        {
            var position = Files.IndexOf(item);
            return position >= 0 && position < insertIndex;
        });
        insertIndex -= removedBefore;

        // Removing then reinserting moves the items as a block at the adjusted position. Items not
        // already in the list are simply inserted.
        FilesSource.RemoveMany(data.Items);
        FilesSource.InsertRange(data.Items, insertIndex);
        return Task.CompletedTask;
    }
}
