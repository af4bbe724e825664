using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// A menu of the text overlay bar: its kind, its label and the property groups it shows. A menu is
/// either docked in the bar, where opening it opens its flyout, or undocked in a window of its own,
/// where opening it brings that window to the front.
/// </summary>
public abstract partial class TextOverlayMenuViewModel : ReactiveObject
{
    protected TextOverlayMenuViewModel()
    {
        RelatedPropertyGroups = [];
    }

    protected TextOverlayMenuViewModel(TextOverlayCanvasViewModel? canvas, MenuKind kind, BasePropertyGroupViewModel[] relatedPropertyGroups)
    {
        Canvas = canvas;
        Kind = kind;
        _name = kind.GetName();
        RelatedPropertyGroups = relatedPropertyGroups ?? [];
        _isAnyGroupEditableHelper = RelatedPropertyGroups
            .Select(g => g.WhenAnyValue(x => x.IsEditable))
            .CombineLatest(values => values.Any(v => v))
            .ToProperty(this, x => x.IsAnyGroupEditable);
    }

    public TextOverlayCanvasViewModel? Canvas { get; }

    public MenuKind Kind { get; }

    public IReadOnlyList<BasePropertyGroupViewModel> RelatedPropertyGroups { get; }

    private readonly ObservableAsPropertyHelper<bool>? _isAnyGroupEditableHelper;

    /// <summary>
    /// Whether any of the menu's property groups can edit the current selection or tool.
    /// </summary>
    public bool IsAnyGroupEditable => _isAnyGroupEditableHelper?.Value ?? false;

    [Reactive]
    private string _name = string.Empty;

    [Reactive]
    private bool _isUndocked;

    [Reactive]
    private bool _isFlyoutOpen;

    /// <summary>
    /// Opening the menu undocks it into its own window instead of opening its flyout.
    /// </summary>
    public bool UndockOnOpen { get; set; }

    /// <summary>
    /// Whether the player is paused when the menu is toggled.
    /// </summary>
    public virtual bool ShouldPausePlayer => false;

    public event EventHandler? BringUndockedWindowToFrontRequested;

    public event EventHandler? CloseUndockedWindowRequested;

    public void OpenOrFocus()
    {
        if (IsUndocked)
        {
            BringUndockedWindowToFrontRequested?.Invoke(this, EventArgs.Empty);
        }
        else if (UndockOnOpen && Canvas?.UndockMenuCommand is { } undock && undock.CanExecute(this))
        {
            undock.Execute(this);
        }
        else
        {
            IsFlyoutOpen = true;
        }
    }

    public void CloseUndockedWindow()
    {
        if (IsUndocked)
        {
            CloseUndockedWindowRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    public override string ToString() => $"{Kind}: {Name}";
}
