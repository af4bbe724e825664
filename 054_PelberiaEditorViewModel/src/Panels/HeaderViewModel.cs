/*
 * Holds a panel header's display state (icon, title parts, italic flag, indicator icon, collapse
 * flag) as reactive properties and derives a title tooltip from them. The constructor watches
 * every input of that tooltip and raises change notification for TitleToolTip whenever one
 * changes, tying the subscription to the base class's Disposables.
 */
using System;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Abstract;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public partial class HeaderViewModel : ReactiveViewModel
{
    [Reactive]
    public partial string? IconResourceName { get; set; }

    [Reactive]
    public partial string? FKey { get; set; }

    [Reactive]
    public partial string? Title { get; set; }

    [Reactive]
    private partial string? CustomTitleTooltip { get; set; }

    [Reactive]
    public partial string? PreTitle { get; set; }

    [Reactive]
    public partial string? PostTitle { get; set; }

    [Reactive]
    public partial bool IsItalic { get; set; }

    [Reactive]
    public partial string? TitleIndicatorIconResourceName { get; set; }

    [Reactive]
    public partial string? TitleIndicatorToolTip { get; set; }

    [Reactive]
    public partial bool IsAutoTooltipCompositionEnabled { get; set; }

    /// <summary>While set, the pane shows no header content (the tagging pane hides its tool header).</summary>
    [Reactive]
    public partial bool IsCollapsed { get; set; }
    
    public HeaderViewModel() : this(null, null) { }

    public HeaderViewModel(string? title, string? iconName = null)
    {
        this.Title = title;
        this.IconResourceName = iconName;

        // WhenAnyValue also emits the current values on subscribe, so one notification is raised
        // at construction.
        this.WhenAnyValue(
            x => x.IsAutoTooltipCompositionEnabled,
            x => x.CustomTitleTooltip,
            x => x.PreTitle,
            x => x.Title,
            x => x.PostTitle)
        .Subscribe(_ => this.RaisePropertyChanged(nameof(TitleToolTip)))
        .DisposeWith(Disposables);
    }

    public string? TitleToolTip
    {
        get => this.GetTooltip();
        // The setter stores a custom text that is shown only while auto composition is off, so
        // reading back may return a different string.
        set
        {
            CustomTitleTooltip = value;
            this.RaisePropertyChanged(nameof(TitleToolTip));
        }
    }

    private string? GetTooltip()
    {
        if (IsAutoTooltipCompositionEnabled)
        {
            // Example: PreTitle null, Title "Map", PostTitle "*" gives " Map *", trimmed to "Map
            // *".
            return $"{PreTitle} {Title} {PostTitle}".Trim();
        }

        return CustomTitleTooltip ?? Title;
    }
}
