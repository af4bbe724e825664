/*
 * Presents the tagging canvas's own state and commands under the header's property names, so the
 * header holds nothing of its own beyond the title given to the base. Every getter reads the
 * canvas, and the two setters write through to it. The header listens to the canvas's
 * PropertyChanged and, through a fixed table, raises the matching header names, so bindings on the
 * header refresh when the canvas changes. Disposing the header detaches that listener.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

/// <summary>
/// The tagging pane's header: its title, and the tool bar over the template's canvas (edit mode, the
/// shape tools, the shot chart court, undock, opacity and pin), each the canvas's own member.
/// </summary>
public class TaggingTemplateHeaderViewModel : HeaderViewModel
{
    /// <summary>
    /// Maps a canvas property name to the header names it feeds, so one canvas change can raise
    /// several header changes. For example, a change of IsEditing raises IsEditMode,
    /// IsShotChartEnabled and IsShotChartVisible. Canvas names missing from the table are ignored.
    /// IsShotChartAvailable has no key, so IsShotChartVisible is refreshed only through the
    /// IsEditing entry.
    /// </summary>
    private static readonly Dictionary<string, string[]> CanvasToHeader = new()
    {
        // The court is set with the shot chart's shape type, without a notification of its own.
        [nameof(SharedHotkeyTaggingCanvasViewModel.NewShapeType)] = [nameof(SelectedShapeType), nameof(SelectedShotChartCourt)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.IsEditing)] = [nameof(IsEditMode), nameof(IsShotChartEnabled), nameof(IsShotChartVisible)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.ToggleModeTooltip)] = [nameof(EditModeToolTip)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.IsDocked)] = [nameof(IsDocked)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.IsDialogPinned)] = [nameof(IsPinned)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.WindowTransparency)] = [nameof(SelectedOpacity)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.UndockPanelCommand)] = [nameof(UndockCommand)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.IsShotChartEnabled)] = [nameof(IsShotChartEnabled)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.ManualClipPrototypeShape)] = [nameof(ManualClipStyle)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.AutoClipPrototypeShape)] = [nameof(AutoClipStyle)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.LabelPrototypeShape)] = [nameof(LabelStyle)],
        [nameof(SharedHotkeyTaggingCanvasViewModel.ShellPrototypeShape)] = [nameof(ShellStyle)],
    };

    /// <summary>
    /// The single source of every value the header shows.
    /// </summary>
    private readonly SharedHotkeyTaggingCanvasViewModel _canvas;

    public TaggingTemplateHeaderViewModel(string? title, SharedHotkeyTaggingCanvasViewModel canvas) : base(title)
    {
        _canvas = canvas;
        // The canvas's event holds a reference to this header for as long as the handler stays
        // attached.
        _canvas.PropertyChanged += OnCanvasPropertyChanged;
        // Registering the removal in Disposables means disposing the header detaches the handler,
        // so the canvas stops holding it.
        Disposables.Add(System.Reactive.Disposables.Disposable.Create(() => _canvas.PropertyChanged -= OnCanvasPropertyChanged));
    }

    public ICommand SetShapeTypeCommand => _canvas.ToggleNewShapeTypeCommand;

    public ShapeType SelectedShapeType => _canvas.NewShapeType;

    public ICommand InsertImageCommand => _canvas.InsertImageCommand;

    /// <summary>
    /// These four read the canvas's prototype configurations, but the table keys them on the
    /// prototype shape properties, so they refresh when a prototype shape changes.
    /// </summary>
    public ITextBoxConfiguration ManualClipStyle => _canvas.ManualClipPrototypeConfiguration;

    public ITextBoxConfiguration AutoClipStyle => _canvas.AutoClipPrototypeConfiguration;

    public ITextBoxConfiguration LabelStyle => _canvas.LabelPrototypeConfiguration;

    public ITextBoxConfiguration ShellStyle => _canvas.ShellPrototypeConfiguration;

    public bool IsShotChartEnabled => _canvas.IsShotChartEnabled;

    public bool IsShotChartVisible => _canvas.IsShotChartAvailable;

    public ICommand SetShotChartCourtCommand => _canvas.InsertShotChartCommand;

    /// <summary>
    /// Has no notification of its own on the canvas; the table raises it when NewShapeType changes.
    /// </summary>
    public ShotChartCourt SelectedShotChartCourt => _canvas.NewCourtType;

    public bool IsEditMode => _canvas.IsEditing;

    public ICommand ToggleEditModeCommand => _canvas.ToggleEditModeCommand;

    public string EditModeToolTip => _canvas.ToggleModeTooltip;

    /// <summary>
    /// Of the commands, only this one has a table entry, so a replacement of the canvas's undock
    /// command reaches bindings; the others are read once per binding.
    /// </summary>
    public ICommand UndockCommand => _canvas.UndockPanelCommand;

    public bool IsDocked => _canvas.IsDocked;

    public IEnumerable<TransparencyValue> OpacityValues => _canvas.WindowTransparencyValues;

    /// <summary>
    /// The setter raises nothing itself; the change comes back as SelectedOpacity only when the
    /// canvas raises WindowTransparency.
    /// </summary>
    public TransparencyValue SelectedOpacity
    {
        get => _canvas.WindowTransparency;
        set => _canvas.WindowTransparency = value;
    }

    public bool IsPinned
    {
        get => _canvas.IsDialogPinned;
        set => _canvas.IsDialogPinned = value;
    }

    /// <summary>
    /// A null property name matches no entry and is ignored, and so does any name that has no key
    /// in the table.
    /// </summary>
    private void OnCanvasPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is { } name && CanvasToHeader.TryGetValue(name, out var headerNames))
        {
            foreach (var headerName in headerNames)
            {
                // Raised on this header through ReactiveUI, in the order the table lists the
                // names.
                this.RaisePropertyChanged(headerName);
            }
        }
    }
}
