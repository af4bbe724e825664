/*
 * Builds the right-click menu for shapes selected on a tagging canvas. Which entries appear
 * depends on whether the canvas is in editing mode and on what is selected. Each entry's command
 * mostly forwards to a matching command on the canvas and then raises a close request. The
 * constructor takes a snapshot of the selection and creates all commands before
 * InitializeMenuItems fills RootMenuItems group by group, with splitters between groups. Derived
 * classes supply the tag entries and the quick-tag action through the two abstract members. Hotkey
 * assignment opens a dialog, and the accepted key is written back when the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ReactiveUI.SourceGenerators;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;
public abstract partial class TaggingShapesBaseContextMenuViewModel : BaseContextMenuViewModel
{
    /// <summary>
    /// Point supplied by the caller and handed unchanged to the create-button menu builders;
    /// nothing else here reads it.
    /// </summary>
    private readonly SKPoint _location;

    protected readonly Editor.ViewModel.Dialogs.SharedHotkeyTaggingCanvasViewModel _taggingCanvas;
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly AppBroker _appBroker;
    protected readonly IMvvmManager _mvvmManager;
    /// <summary>
    /// Snapshot of the selection taken in the constructor. The rename, hotkey, duplicate, swap and
    /// delete-links checks read this array, while CanAddOrChangeImage, CanAddCreateButtonMenu and
    /// the image menu title query the canvas selection live, so the two can disagree if the
    /// selection changes later.
    /// </summary>
    protected IShape[] _selectedShapes;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Nullable, so the delete item's hotkey lookup uses a null-conditional call and gets a null
    /// hotkey when no service is present.
    /// </summary>
    protected readonly IAppActionService? _appActionService;

    /// <summary>
    /// Returns true when tag entries were added, which is what lets a splitter and the
    /// create-button entries follow them.
    /// </summary>
    protected abstract bool TryInitializeTagMenuItems();
    protected abstract void DoAddNewQuickUserTag();

    public ICommand DeleteCommand { get; }
    public ICommand DuplicateCommand { get; }
    public ICommand ChangeFillCommand { get; }
    public ICommand SetBorderStyleCommand { get; }
    public ICommand AddNewQuickUserTagCommand { get; }
    public ICommand InstallHotKeyCommand { get; }
    public ICommand PasteAppearanceCommand { get; }
    public ICommand AddOrChangeImage { get; }
    public ICommand AddOrChangeImageFromClipboard { get; }
    public ICommand SwapCommand { get; }
    public ICommand ToggleSustainedCommand { get; }

    /// <summary>
    /// Bound text for a new quick tag; ResetAddNewTag clears it to an empty string.
    /// </summary>
    [Reactive]
    public partial string AddNewTagText { get; set; }

    public TaggingShapesBaseContextMenuViewModel(Editor.ViewModel.Dialogs.SharedHotkeyTaggingCanvasViewModel taggingCanvas, InfrastructureBroker infrastructureBroker, AppBroker appBroker, SKPoint location ) :
        base(infrastructureBroker.EventManager)
    {
        this._taggingCanvas = taggingCanvas;
        this._infrastructureBroker = infrastructureBroker;
        this._appBroker = appBroker;
        this._mvvmManager = infrastructureBroker.MvvmManager;
        this._dialogService = infrastructureBroker.DialogService;
        this._appActionService = appBroker.AppActionService;
        this._location = location;
        _selectedShapes = _taggingCanvas.SelectedShapes.ToArray();

        DeleteCommand = _mvvmManager.CreateCommand(DoDelete);
        DuplicateCommand = _mvvmManager.CreateCommand(DoDuplicate);
        ChangeFillCommand = _mvvmManager.CreateCommand<SKColor?>(DoChangeFill);
        SetBorderStyleCommand = _mvvmManager.CreateCommand<Pelberia.Controls.ViewModels.PresetStyleViewModel>(DoSetBorderStyle);
        InstallHotKeyCommand = _mvvmManager.CreateCommand(DoInstallHotkey);
        AddNewQuickUserTagCommand = _mvvmManager.CreateCommand(DoAddNewQuickUserTag);
        // Can-execute defers to the canvas's own paste-appearance command, so availability
        // reflects the canvas state each time it is queried.
        PasteAppearanceCommand = _mvvmManager.CreateCommand(DoPasteAppearance, () => this._taggingCanvas.PasteAppearanceCommand.CanExecute(null));
        // Both image commands share one predicate, so they are enabled and disabled together.
        AddOrChangeImage = _mvvmManager.CreateCommand(DoAddOrChangeImage, CanAddOrChangeImage);

        AddOrChangeImageFromClipboard = _mvvmManager.CreateCommand(DoAddOrChangeImageFromClipboard, CanAddOrChangeImage);

        SwapCommand = _mvvmManager.CreateCommand<ITaggableTextBoxConfiguration>(DoSwap);
        ToggleSustainedCommand = _mvvmManager.CreateCommand(DoToggleSustained, CanToggleSustained);
    }

    private void DoInstallHotkey()
    {
        // Gathers the hotkeys already used by unselected shapes with action configurations and no
        // empty hotkey, then passes them to the dialog as existing actions. The description falls
        // back to "another item" when a configuration has no text interface or its text is null.
        var actions = _taggingCanvas.Shapes
            .Where(s => !s.IsSelected)
            .Select(s => s.Configuration)
            .OfType<IShapeActionConfiguration>()
            .Where(c => !c.Hotkey.IsNone)
            .Select(c => new AppAction(ActionKeys.None, c.Hotkey) { Description = (c as IShapeTextConfiguration)?.Text ?? "another item" })
            .ToList();

        var hotkeyVm = new AssignNonActionHotkeyDialogViewModel(
            _taggingCanvas.ActionConfiguration.Hotkey.Value,
            _infrastructureBroker,
            _appBroker,
            actions,
            _taggingCanvas.HotkeyValidator);

        // The dialog opens through navigation, and AssignHotKeyResult runs when it navigates back.
        _dialogService.NavigateTo(() => hotkeyVm, onNavigatedBack: AssignHotKeyResult);
    }

    private bool CanAddOrChangeImage()
    {
        // The Any check matters because All is true on an empty sequence; without it, an empty
        // selection would enable the image commands.
        return _taggingCanvas.SelectedShapes.Any() && _taggingCanvas.SelectedShapes.All(x => x.Configuration is IShapeImageBackgroundConfiguration);
    }

    private void DoAddOrChangeImage()
    {
        global::Pelberia.Editor.Mvvm.CommandExtensions.ExecuteIfCan(_taggingCanvas.SetImagePathCommand);
    }

    private void DoAddOrChangeImageFromClipboard()
    {
        global::Pelberia.Editor.Mvvm.CommandExtensions.ExecuteIfCan(_taggingCanvas.SetImageFromClipboardCommand);
    }

    private void AssignHotKeyResult(DialogViewModel vm)
    {
        // A cancelled dialog leaves the hotkey untouched. The cast relies on the view model being
        // the hotkey dialog created in DoInstallHotkey.
        if (!vm.Accepted) return;

        AssignNonActionHotkeyDialogViewModel assignNonActionHotkeyViewModel = (AssignNonActionHotkeyDialogViewModel)vm;

        _taggingCanvas.ActionConfiguration.Hotkey.Value = assignNonActionHotkeyViewModel.NewKey.Value;
    }

    protected virtual void InitializeMenuItems()
    {
        // Clipboard, paste style, duplicate and delete entries are offered only while the canvas
        // is editing.
        if (_taggingCanvas.IsEditing)
        {
            RootMenuItems.AddCopyPasteOperationsMenus(_taggingCanvas, this._mvvmManager, RaiseCloseRequest);
            RootMenuItems.Add(CreatePasteAppearanceMenu());

            RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
            TryAddDuplicateMenuItems(RootMenuItems);
            RootMenuItems.Add(CreateDeleteMenuItem());
            RootMenuItems.Add(CreateDeleteSelectedLinksMenuItem());
            RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
        }

        if (TryInitializeTagMenuItems())
        {
            RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
            // Create-button entries are considered only after tag entries were added.
            if (CanAddCreateButtonMenu())
            {
                // Must check for null shapeparent in case configuration changed.
                if (_taggingCanvas.SelectedShapes.First() is IShapeParent parentShape)
                {
                    RootMenuItems.AddCreateSingleButtonMenuItemShellShape(_taggingCanvas, _mvvmManager, _location, RaiseCloseRequest, parentShape);
                    RootMenuItems.AddCreateMultipleButtonsMenuItemForShellShape(_taggingCanvas, _mvvmManager, _location, RaiseCloseRequest, parentShape);
                    RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
                }
            }
        }

        // The non-short-circuit | makes both the rename and hotkey checks run; with || a
        // successful rename would skip the hotkey entry. A splitter follows if either added an
        // item.
        if (TryAddRenameMenu(RootMenuItems) | TryAddAssignHotkeyMenu(RootMenuItems))
        {
            RootMenuItems.Add(ContextMenuItemViewModel.Splitter
                );
        }

        RootMenuItems.Add(CreateColorPickerMenuItem());
        RootMenuItems.Add(CreateOutlinePickerMenuItem());
        TryAddSustainedMenu(RootMenuItems);
        RootMenuItems.Add(CreateAddOrChangeImageMenuItem());

        // Swap entries appear only outside editing mode.
        if (!_taggingCanvas.IsEditing)
            TryAddSwapMenuItems(RootMenuItems);
    }

    private bool TryAddRenameMenu(ObservableCollection<ContextMenuItemViewModel> rootMenuItems)
    {
        // Rename needs exactly one shape in the snapshot. A null TextProperties counts as not
        // editable, because null != true.
        if (_selectedShapes.Count() != 1 || _taggingCanvas.TextProperties?.IsEditable != true) return false;

        rootMenuItems.Add(new TaggingCanvasRenameShapeContextMenuItemViewModel(_taggingCanvas, _mvvmManager, RaiseCloseRequest));
        return true;
    }

    private bool CanAddCreateButtonMenu()
    {
        // Reads the live selection; the count of one also keeps First() in InitializeMenuItems
        // from throwing on an empty selection.
        return _taggingCanvas.SelectedShapes.Count() == 1 && _taggingCanvas.CanCreateShapeOnShell(_taggingCanvas.SelectedShapes.First());
    }

    private bool TryAddAssignHotkeyMenu(IList<ContextMenuItemViewModel> rootMenu)
    {
        // Hotkeys apply only to a single shape whose configuration is an action configuration.
        if (_selectedShapes.Length != 1 || _selectedShapes[0].Configuration is not IShapeActionConfiguration)
        {
            return false;
        }

        rootMenu.Add(CreateAssignHotkeyMenuItem());
        return true;
    }

    private void TryAddDuplicateMenuItems(IList<ContextMenuItemViewModel> rootMenu)
    {
        // Duplicate is hidden when every snapshot shape is a link; an empty snapshot also hides
        // it, since All is true on an empty sequence.
        if (!_selectedShapes.All(s => s is ILinkShape))
        {
            rootMenu.Add(CreateDuplicateMenuItem());
        }
    }

    private void TryAddSwapMenuItems(ObservableCollection<ContextMenuItemViewModel> rootMenu)
    {
        // Swapping needs exactly one selected shape that is marked for swapping.
        if (_selectedShapes.Length != 1 || !_selectedShapes[0].IsShapeForSwapping())
        {
            return;
        }

        rootMenu.Add(ContextMenuItemViewModel.Splitter);
        rootMenu.Add(CreateSwapMenuItem(_selectedShapes[0]));
    }

    private ContextMenuItemViewModel CreatePasteAppearanceMenu()
    {
        return new(
            Editor.ViewModel.Resources.Strings.PasteStyle,
            PasteAppearanceCommand,
            null,
            hotKey: this._taggingCanvas.HotKeyPasteAppearance);
    }

    private ColorPickerContextMenuItemViewModel CreateColorPickerMenuItem()
    {
        // The picker opens with the canvas's current fill as its starting color.
        return new(
           Editor.ViewModel.Resources.Strings.ChangeColor,
           ChangeFillCommand,
           _taggingCanvas.FillProperties.Fill.Value,
           VariantsViewModel.AchromaticColorsWithTransparentAndWithCurrentTeamList);
    }

    private OutlinePickerContextMenuItemViewModel CreateOutlinePickerMenuItem()
    {
        // The outline picker is seeded with the canvas's current border color, transparency,
        // thickness and fill.
        return new("Change Outline", SetBorderStyleCommand)
        {
            BorderColor = _taggingCanvas.BorderColorProperties.BorderColor.Value,
            BorderTransparency = _taggingCanvas.BorderColorProperties.BorderColorTransparency.Value,
            BorderThickness = _taggingCanvas.BorderThicknessProperties.BorderThickness.Value,
            FillColor= _taggingCanvas.FillProperties.Fill.Value
        };
    }

    private void TryAddSustainedMenu(ObservableCollection<ContextMenuItemViewModel> rootMenuItems)
    {
        if (!CanToggleSustained())
        {
            return;
        }
        rootMenuItems.Add(CreateSustainedMenuItem());
    }

    private bool CanToggleSustained()
    {
        // The sustained entry and its command both depend on the editability of the IsSustained
        // setting.
        return _taggingCanvas.ActionConfiguration.IsSustained.IsEditable;
    }

    private ContextMenuItemViewModel CreateSustainedMenuItem()
    {
        return new ContextMenuItemViewModel("Sustained", ToggleSustainedCommand)
        {
            IsCheckable = true,
            IsChecked = _taggingCanvas.ActionConfiguration.IsSustained.Value,
        };
    }

    private void DoToggleSustained()
    {
        // Flips the current sustained value and then closes the menu.
        _taggingCanvas.ActionConfiguration.IsSustained.Value = !_taggingCanvas.ActionConfiguration.IsSustained.Value;
        RaiseCloseRequest();
    }

    private ContextMenuItemViewModel CreateAddOrChangeImageMenuItem()
    {
        // The title is "Change Image" if any selected image configuration already has ImageData.
        // For example, with two selected shapes where one has an image, the title is "Change
        // Image". The parent has no command, only the file and clipboard children.
        return new ContextMenuItemViewModel
            (
                SelectedShapesWithImageBackgroundConfiguration.ToList().Any(cfg => cfg.ImageData != null) ? "Change Image" : "Add Image",
                null,
                new[]
                {
                    new ContextMenuItemViewModel("From file...", AddOrChangeImage),
                    new ContextMenuItemViewModel("From clipboard...", AddOrChangeImageFromClipboard)
                }
        );
    }

    private IEnumerable<IShapeImageBackgroundConfiguration> SelectedShapesWithImageBackgroundConfiguration =>
        _taggingCanvas.SelectedShapes.Select(x => x.Configuration).OfType<IShapeImageBackgroundConfiguration>();

    private ContextMenuItemViewModel CreateAssignHotkeyMenuItem()
    {
        return new(
            Editor.ViewModel.Resources.Strings.AssignHotkey,
            InstallHotKeyCommand);
    }

    private ContextMenuItemViewModel CreateDeleteMenuItem()
    {
        // The hotkey shown is looked up from the delete-from-zoom-view app action when the service
        // exists.
        return new(
            Editor.ViewModel.Resources.Strings.Delete,
            DeleteCommand,
            hotKey: this._appActionService?.TryGetHotkeyForAppAction(ActionKeys.DeleteFromZoomView))
        { IconResourceName = "TrashBin" };
    }

    private ContextMenuItemViewModel CreateDeleteSelectedLinksMenuItem()
    {
        // The third argument reports whether the snapshot holds any link shape; the confirmation
        // text and dialog service go to the shared helper.
        return TaggingCanvasContextMenuExtensions.CreateDeleteLinksMenuItem(
            "Delete selected Links",
            _taggingCanvas.DeleteSelectedLinksCommand,
            _selectedShapes.OfType<ILinkShape>().Any(),
            "Selected links will be removed from this template. Are you sure?",
            _dialogService,
            RaiseCloseRequest);
    }

    private ContextMenuItemViewModel CreateDuplicateMenuItem()
    {
        return new(
            Editor.ViewModel.Resources.Strings.Duplicate,
            DuplicateCommand,
            hotKey: SystemHotKeys.Duplicate)
        { IconResourceName = "Duplicate20" };
    }

    private ContextMenuItemViewModel CreateSwapMenuItem(IShape selectedShape)
    {
        var shapes = CreateSwapWithMenuItems(selectedShape);
        return new(
            "Swap Buttons (drag)",
            null,
            children: shapes,
            isEnabled: shapes.Any());
    }

    private List<ContextMenuItemViewModel> CreateSwapWithMenuItems(IShape selectedShape)
    {
        // Candidates exclude the selected shape and keep swappable shapes with a non-null text
        // configuration. They are sorted with a natural comparer, so "Button 2" precedes "Button
        // 10". Each item passes its configuration as the SwapCommand parameter.
        return _taggingCanvas.Shapes
            .Where(shape => shape != selectedShape && shape.IsShapeForSwapping())
            .Select(shape => shape.TaggableTextConfiguration())
            .Where(config => config != null)
            .OrderBy(config => config!.Text, NaturalStringComparer.Instance)
            .Select(config => new ContextMenuItemViewModel(config!.Text, SwapCommand, config))
            .ToList();
    }

    private void DoChangeFill(SKColor? color)
    {
        // A null color changes nothing, but the menu still closes.
        if (color != null)
            _taggingCanvas.SetFillColor(color.Value);

        RaiseCloseRequest();
    }

    private void DoSetBorderStyle(Pelberia.Controls.ViewModels.PresetStyleViewModel presetStyle)
    {
        // Execute returns an observable here; with ReactiveUI commands it does no work until
        // subscribed, hence the Subscribe call.
        _taggingCanvas.SetBorderStyleCommand.Execute(presetStyle).Subscribe();
        RaiseCloseRequest();
    }
    private void DoDuplicate()
    {
        // Each action forwards to the canvas command and then raises a close request, so the menu
        // closes after the action.
        _taggingCanvas.DuplicateCommand.Execute(null);
        RaiseCloseRequest();
    }

    private void DoDelete()
    {
        _taggingCanvas.DeleteCommand.Execute(null);
        RaiseCloseRequest();
    }

    private void DoPasteAppearance()
    {
        _taggingCanvas.PasteAppearanceCommand.Execute(null);
        RaiseCloseRequest();
    }
    private void DoSwap(ITaggableTextBoxConfiguration configuration)
    {
        _taggingCanvas.SwapCommand.Execute(configuration);
        RaiseCloseRequest();
    }

    protected void ResetAddNewTag()
    {
        // Clears the bound quick-tag text so the next entry starts empty.
        AddNewTagText = string.Empty;
    }


}
