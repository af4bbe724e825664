/*
 * Builds the right-click menus of a tagging canvas as lists of ContextMenuItemViewModel. Extension
 * methods append items to an ObservableCollection; each creates a TaggingCanvasContextMenuFactory
 * that holds the canvas, the clicked location and a close callback, and the factory builds the
 * individual items and their commands. TaggingCanvasContextMenuViewModel picks the edit-mode or
 * tagging-mode set from the canvas's IsEditing flag.
 * TaggingCanvasRenameShapeContextMenuItemViewModel records the canvas text state when it is
 * constructed, so its reset command can restore that state later.
 */
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

/// <summary>
/// Menu-building helpers that act on a menu collection and add items to the end of it in a fixed
/// order, using plain static extension methods and extension blocks.
/// </summary>
public static class TaggingCanvasContextMenuExtensions
{
    /// <summary>
    /// Extension block whose members treat the receiver `menu` as the collection to append to.
    /// </summary>
    extension(ObservableCollection<ContextMenuItemViewModel> menu)
    {
        // Appends the full edit-mode menu in this order: a Draw submenu, a Draw Multiple submenu,
        // a splitter, display toggles, a splitter, grid and link options, a splitter, and the
        // delete-links item.
        public void AddTaggingCanvasMenusForEditMode(SharedHotkeyTaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, IDialogService dialogService, SKPoint location, Action closeRequest)
        {
            // A single factory serves every item, so all of them share the same click location and
            // close callback.
            var taggingItemsFactory = new TaggingCanvasContextMenuFactory(taggingCanvas, mvvmManager, location, closeRequest);

            menu.Add(new ContextMenuItemViewModel(Strings.DrawButton, null, children: [
                taggingItemsFactory.DrawManualShapeMenu(),
                taggingItemsFactory.DrawAutoClipShapeMenu(),
                taggingItemsFactory.DrawLabelShapeMenu(),
                taggingItemsFactory.DrawShellShapeMenu()
            ]));

            menu.Add(new ContextMenuItemViewModel(Strings.DrawMultipleButtons, null, children: [
                taggingItemsFactory.DrawMultipleButtonsShapeMenu(Strings.AddManualClips, ShapeType.ManualClip),
                taggingItemsFactory.DrawMultipleButtonsShapeMenu(Strings.AddAutoClips, ShapeType.AutoClip),
                taggingItemsFactory.DrawMultipleButtonsShapeMenu(Strings.AddLabels, ShapeType.Label)
            ]));

            menu.Add(ContextMenuItemViewModel.Splitter);

            menu.Add(taggingItemsFactory.CreateDisplayHotkeysMenu());
            menu.Add(taggingItemsFactory.CreateBackgroundColorMenu());
            // The opacity submenu is added only when the canvas is not docked.
            if (!taggingCanvas.IsDocked)
                menu.Add(taggingItemsFactory.CreateBackgroundOpacityMenu());

            menu.Add(ContextMenuItemViewModel.Splitter);

            menu.Add(taggingItemsFactory.CreateSnapToGridMenu());
            menu.Add(new ContextMenuItemViewModel(Strings.ShowLinks, null, children: [
                taggingItemsFactory.CreateDisplayLinksTaggingViewMenu(),
                taggingItemsFactory.CreateDisplayLinksEditViewMenu()
            ]));

            menu.Add(ContextMenuItemViewModel.Splitter);

            // The enabled flag is evaluated once here: the item is disabled when Shapes held no
            // ILinkShape at menu-build time, and it is not re-evaluated while the menu stays open.
            menu.Add(CreateDeleteLinksMenuItem("Delete all Links", taggingCanvas.DeleteAllLinksCommand,
                taggingCanvas.Shapes.OfType<ILinkShape>().Any(), "All links will be removed from this template. Are you sure?",
                dialogService, closeRequest));
        }
    }

    /// <summary>
    /// Builds an item that closes the menu, asks for confirmation, and runs deleteCommand with a
    /// null parameter only if the user confirms. deleteCommand's CanExecute is not consulted here;
    /// the item's availability comes only from isEnabled.
    /// </summary>
    public static ContextMenuItemViewModel CreateDeleteLinksMenuItem(string text, System.Windows.Input.ICommand deleteCommand, bool isEnabled, string confirmationMessage, IDialogService dialogService, Action closeRequest)
    {
        var command = new AsyncCommand(async () =>
        {
            // The menu is closed before the dialog is awaited, so the menu is not left open behind
            // the confirmation.
            closeRequest();

            var confirmed = await IDialogServiceExtensions.ConfirmDialogAsync(dialogService, "Synergy Editor", confirmationMessage);

            if (confirmed)
            {
                deleteCommand.Execute(null);
            }
        });

        return new ContextMenuItemViewModel(text, command, isEnabled: isEnabled);
    }

    /// <summary>
    /// Adds an "add a button" submenu whose three children each create one shape (manual clip, auto
    /// clip or label) directly on the given parent shape.
    /// </summary>
    public static void AddCreateSingleButtonMenuItemShellShape(this ObservableCollection<ContextMenuItemViewModel> menu, SharedHotkeyTaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, SKPoint location, Action closeRequest, IShapeParent parent)
    {
        var taggingItemsFactory = new TaggingCanvasContextMenuFactory(taggingCanvas, mvvmManager, location, closeRequest);

        menu.Add(new ContextMenuItemViewModel(Strings.AddAButton, null, children: [
            taggingItemsFactory.DrawButtonOnShapeMenu(Strings.Manual, ShapeType.ManualClip, parent),
            taggingItemsFactory.DrawButtonOnShapeMenu(Strings.Auto, ShapeType.AutoClip, parent),
            taggingItemsFactory.DrawButtonOnShapeMenu(Strings.Label, ShapeType.Label, parent)
        ]));
    }

    public static void AddCreateMultipleButtonsMenuItemForShellShape(this ObservableCollection<ContextMenuItemViewModel> menu, SharedHotkeyTaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, SKPoint location, Action closeRequest, IShapeParent parent)
    {
        var taggingItemsFactory = new TaggingCanvasContextMenuFactory(taggingCanvas, mvvmManager, location, closeRequest);

        // The children come from an iterator, so the items are created only when the sequence is
        // enumerated, and created again on every enumeration.
        menu.Add(new ContextMenuItemViewModel(Strings.AddMultipleButtons, null, children: GetButtonTypesMenuItems(taggingItemsFactory, parent)));
    }

    /// <summary>
    /// Same three picker items as above, but added straight into `menu` instead of under a submenu.
    /// </summary>
    public static void AddButtonTypesMenuItemsForShellShape(this ObservableCollection<ContextMenuItemViewModel> menu, SharedHotkeyTaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, SKPoint location, Action closeRequest, IShapeParent parent)
    {
        var taggingItemsFactory = new TaggingCanvasContextMenuFactory(taggingCanvas, mvvmManager, location, closeRequest);
        var menuItems = GetButtonTypesMenuItems(taggingItemsFactory, parent);

        menuItems.ForEach(menu.Add);
    }

    /// <summary>
    /// Because the non-null parent is passed on, each item runs the shell-targeted picker rather
    /// than the location-based one.
    /// </summary>
    private static IEnumerable<ContextMenuItemViewModel> GetButtonTypesMenuItems(TaggingCanvasContextMenuFactory factory, IShapeParent parent)
    {
        yield return factory.DrawMultipleButtonsShapeMenu(Strings.AddManualClips, ShapeType.ManualClip, parent);

        yield return factory.DrawMultipleButtonsShapeMenu(Strings.AddAutoClips, ShapeType.AutoClip, parent);

        yield return factory.DrawMultipleButtonsShapeMenu(Strings.AddLabels, ShapeType.Label, parent);
    }

    extension(ObservableCollection<ContextMenuItemViewModel> menu)
    {
        // Tagging mode gets only the view options: display hotkeys, background color and opacity,
        // and link visibility. It has no drawing, grid or delete items.
        public void AddTaggingCanvasMenusForTaggingMode(SharedHotkeyTaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, SKPoint location, Action closeRequest)
        {
            var taggingItemsFactory = new TaggingCanvasContextMenuFactory(taggingCanvas, mvvmManager, location, closeRequest);

            menu.Add(taggingItemsFactory.CreateDisplayHotkeysMenu());
            menu.Add(taggingItemsFactory.CreateBackgroundColorMenu());
            if (!taggingCanvas.IsDocked)
                menu.Add(taggingItemsFactory.CreateBackgroundOpacityMenu());

            menu.Add(ContextMenuItemViewModel.Splitter);

            menu.Add(new ContextMenuItemViewModel(Strings.ShowLinks, null, children: [
                taggingItemsFactory.CreateDisplayLinksTaggingViewMenu(),
                taggingItemsFactory.CreateDisplayLinksEditViewMenu()
            ]));
        }
    }
}

/// <summary>
/// Builds individual tagging-canvas items. The canvas and the click location are stored here, while
/// MvvmManager, CloseRequest and the CreateWithClose helpers come from the base class.
/// </summary>
internal class TaggingCanvasContextMenuFactory : ContextMenuFactoryBase
{
    private readonly SharedHotkeyTaggingCanvasViewModel _taggingCanvas;
    private readonly SKPoint _location;

    public TaggingCanvasContextMenuFactory(SharedHotkeyTaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, SKPoint location, Action closeRequest)
        : base(mvvmManager, closeRequest)
    {
        _taggingCanvas = taggingCanvas;
        _location = location;
    }

    /// <summary>
    /// Creates one shape of the given type at the point where the menu was opened.
    /// </summary>
    private void CreateNewShapeWithLocationWithClose(ShapeType shapeType) =>
        CreateWithClose(() => _taggingCanvas.CreateNewShapeAtLocation(shapeType, _location));

    /// <summary>
    /// Closes the menu before awaiting the picker, so the picker's async work runs with the menu
    /// already gone.
    /// </summary>
    private async Task CreateShapesWithPickerWithClose(ShapeType shapeType)
    {
        CloseRequest();
        await _taggingCanvas.CreateShapesWithPicker(shapeType, _location);
    }

    /// <summary>
    /// Same as the location-based version, but the new shapes go onto the given parent rather than
    /// at the click point.
    /// </summary>
    private async Task CreateShapesOnShellWithPickerWithClose(ShapeType shapeType, IShapeParent parent)
    {
        CloseRequest();
        await _taggingCanvas.CreateShapesOnShellWithPicker(shapeType, parent);
    }

    /// <summary>
    /// Helper that builds a single-shape draw item. The colors default to null, and none of the
    /// Draw* callers below pass any.
    /// </summary>
    private ContextMenuItemViewModel ContextMenuItemViewModel(string title, ShapeType type, System.Drawing.Color? backgroundColor = default, System.Drawing.Color? foregroundColor = default) =>
        new(title, MvvmManager.CreateCommand(() => CreateNewShapeWithLocationWithClose(type)))
        {
            Foreground = foregroundColor,
            Background = backgroundColor
        };

    public ContextMenuItemViewModel DrawManualShapeMenu() => ContextMenuItemViewModel(Strings.Manual, ShapeType.ManualClip);
    public ContextMenuItemViewModel DrawAutoClipShapeMenu() => ContextMenuItemViewModel(Strings.Auto, ShapeType.AutoClip);
    public ContextMenuItemViewModel DrawLabelShapeMenu() => ContextMenuItemViewModel(Strings.Label, ShapeType.Label);
    public ContextMenuItemViewModel DrawShellShapeMenu() => ContextMenuItemViewModel(Strings.Shell, ShapeType.Shell);

    /// <summary>
    /// A null parent gives a picker that places shapes at _location; a non-null parent gives a
    /// picker that places shapes on that shell.
    /// </summary>
    public ContextMenuItemViewModel DrawMultipleButtonsShapeMenu(string title, ShapeType type, IShapeParent? parent = null)
    {
        if (parent != null)
        {
            return new ContextMenuItemViewModel(title, new AsyncCommand(() => CreateShapesOnShellWithPickerWithClose(type, parent)));
        }

        return new ContextMenuItemViewModel(title, new AsyncCommand(() => CreateShapesWithPickerWithClose(type)));
    }

    /// <summary>
    /// Creates exactly one shape of shapeType on the parent, through CreateWithClose.
    /// </summary>
    public ContextMenuItemViewModel DrawButtonOnShapeMenu(string title, ShapeType shapeType, IShapeParent parent)
    {
        return new ContextMenuItemViewModel(title, MvvmManager.CreateCommand(() =>
        {
            CreateWithClose(() => _taggingCanvas.CreateShapeOnShell(shapeType, parent));
        }));
    }

    /// <summary>
    /// For the checkable items, IsChecked copies the canvas flag at build time, and the toggle
    /// command is wrapped by CreateCommandWithClose.
    /// </summary>
    public ContextMenuItemViewModel CreateSnapToGridMenu() => new("Snap to Grid", CreateCommandWithClose(_taggingCanvas.ToggleIsSnapToGridEnabledCommand))
    {
        IsChecked = _taggingCanvas.IsSnapToGridEnabled,
        IsCheckable = true
    };

    public ContextMenuItemViewModel CreateDisplayHotkeysMenu() => new("Display Hotkeys", CreateCommandWithClose(_taggingCanvas.ToggleIsDisplayHotkeyEnabledCommand))
    {
        IsChecked = _taggingCanvas.IsDisplayHotkeyEnabled,
        IsCheckable = true
    };

    public ContextMenuItemViewModel CreateDisplayLinksTaggingViewMenu() => new("Tagging View", CreateCommandWithClose(_taggingCanvas.ToggleIsDisplayLinksInTaggingEnabledCommand))
    {
        IsChecked = _taggingCanvas.IsDisplayLinksInTaggingEnabled,
        IsCheckable = true
    };

    public ContextMenuItemViewModel CreateDisplayLinksEditViewMenu() => new("Edit View", CreateCommandWithClose(_taggingCanvas.ToggleIsDisplayLinksInEditEnabledCommand))
    {
        IsChecked = _taggingCanvas.IsDisplayLinksInEditEnabled,
        IsCheckable = true
    };

    /// <summary>
    /// The color picker starts at the canvas's current BackgroundColor and offers the achromatic
    /// canvas palette.
    /// </summary>
    public ColorPickerContextMenuItemViewModel CreateBackgroundColorMenu() => new("Background Color", CreateCommandWithClose(_taggingCanvas.SetBackgroundColorCommand), _taggingCanvas.BackgroundColor, global::Pelberia.Controls.ViewModels.VariantsViewModel.AchromaticColorsCanvasColorList);

    /// <summary>
    /// One child per entry of WindowTransparencyValues. Select is lazy, so the children are built
    /// when the sequence is enumerated.
    /// </summary>
    public ContextMenuItemViewModel CreateBackgroundOpacityMenu() => new("Background Opacity", null, children: _taggingCanvas.WindowTransparencyValues.Select(CreateMenuItemForTransparencyValue));

    /// <summary>
    /// Every child shares SetBackgroundTransparencyCommand and also receives its own
    /// TransparencyValue. A child is checked when it compares equal to the canvas's current
    /// WindowTransparency.
    /// </summary>
    private ContextMenuItemViewModel CreateMenuItemForTransparencyValue(TransparencyValue transparencyValue) =>
        new(transparencyValue.DisplayValue, CreateCommandWithClose(_taggingCanvas.SetBackgroundTransparencyCommand), transparencyValue)
        {
            IsChecked = _taggingCanvas.WindowTransparency == transparencyValue,
            IsCheckable = true
        };
}

/// <summary>
/// Root menu for the tagging canvas; RaiseCloseRequest from the base is passed down as the close
/// callback of every item.
/// </summary>
public sealed class TaggingCanvasContextMenuViewModel : BaseContextMenuViewModel
{
    public TaggingCanvasContextMenuViewModel(SharedHotkeyTaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, IDialogService dialogService, SKPoint location, Infrastructure.Events.IEventManager eventsManager) : base(eventsManager)
    {
        // Edit mode puts the basic operations first, then a splitter, then the edit-mode tagging
        // items; tagging mode adds only its own set.
        if (taggingCanvas.IsEditing)
        {
            RootMenuItems.AddBasicOperationsMenus(taggingCanvas, mvvmManager, RaiseCloseRequest);
            RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
            RootMenuItems.AddTaggingCanvasMenusForEditMode(taggingCanvas, mvvmManager, dialogService, location, RaiseCloseRequest);
        }
        else
        {
            RootMenuItems.AddTaggingCanvasMenusForTaggingMode(taggingCanvas, mvvmManager, location, RaiseCloseRequest);
        }
    }
}

/// <summary>
/// "Rename" item whose popup is supplied through a custom content contract, with the item itself as
/// that content's data context.
/// </summary>
public class TaggingCanvasRenameShapeContextMenuItemViewModel : ContextMenuItemViewModel, IContextMenuDataContext
{
    /// <summary>
    /// Snapshot of the canvas text state, taken once in the constructor; a null flag means nothing
    /// will be restored.
    /// </summary>
    private bool? _initialIsCustomText;
    private string? _initialText;

    public CanvasViewModel CanvasViewModel { get; }

    public System.Windows.Input.ICommand ResetTextToPreviousCommand { get; }

    public System.Windows.Input.ICommand CloseMenuCommand { get; }

    public TaggingCanvasRenameShapeContextMenuItemViewModel(CanvasViewModel canvasViewModel, IMvvmManager mvvmManager, Action closeRequest)
        : base("Rename", null, customChildPopupContentContract: "TaggingCanvasRenameShapeContextMenuItemView")
    {
        CanvasViewModel = canvasViewModel;
        // The snapshot is taken before the commands are created, so a reset always goes back to
        // the state at menu-open time.
        GetInitialValues(canvasViewModel);
        // The reset command can execute only while exactly one shape is selected, and it uses the
        // values captured at construction.
        ResetTextToPreviousCommand = mvvmManager.CreateCommand(
            () => ResetTextToInitialValue(canvasViewModel, _initialIsCustomText, _initialText),
            () => IsOneShapeSelected(canvasViewModel));
        CloseMenuCommand = mvvmManager.CreateCommand(closeRequest);
    }

    private void GetInitialValues(CanvasViewModel canvasViewModel)
    {
        _initialIsCustomText = canvasViewModel.TextProperties.CustomTextApplied.Value;
        _initialText = canvasViewModel.TextProperties.Text.Value;
    }

    /// <summary>
    /// Null isCustomText leaves the text alone. True writes the saved text back; for example, if
    /// "A" was renamed to "B", reset sets the text to "A". False only switches CustomTextApplied
    /// off and never touches Text.
    /// </summary>
    private static void ResetTextToInitialValue(CanvasViewModel canvasViewModel, bool? isCustomText, string text)
    {
        if (isCustomText.HasValue)
        {
            if (isCustomText.Value)
            {
                canvasViewModel.TextProperties.Text.Value = text;
            }
            else
            {
                canvasViewModel.TextProperties.CustomTextApplied.Value = false;
            }
        }
    }

    /// <summary>
    /// Count() walks all of SelectedShapes, so the check costs time proportional to the selection
    /// size.
    /// </summary>
    private static bool IsOneShapeSelected(CanvasViewModel canvasViewModel)
    {
        return canvasViewModel.SelectedShapes.Count() == 1;
    }

    /// <summary>
    /// Returns the item itself, so the popup view binds to this item's commands and
    /// CanvasViewModel.
    /// </summary>
    public object GetDataContext()
    {
        return this;
    }
}
