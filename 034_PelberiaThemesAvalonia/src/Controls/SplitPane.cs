using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Client.Helper;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
///     A resizable splitter which allows to display two <see cref="SplitPaneContent"/>.
/// </summary>
public abstract class SplitPane : TemplatedControl
{
    /// <summary>
    /// Defaults to true, so the splitter can be dragged unless a style or binding turns resizing
    /// off.
    /// </summary>
    public static readonly StyledProperty<bool> AllowResizeProperty =
        AvaloniaProperty.Register<SplitPane, bool>(
            nameof(AllowResize),
            true,
            defaultBindingMode: BindingMode.OneWay);

    public static readonly StyledProperty<SplitPaneContent?> FormerContentProperty =
        AvaloniaProperty.Register<SplitPane, SplitPaneContent?>(
            nameof(FormerContent),
            defaultBindingMode: BindingMode.OneWay);

    public static readonly StyledProperty<SplitPaneContent?> LatterContentProperty =
        AvaloniaProperty.Register<SplitPane, SplitPaneContent?>(
            nameof(LatterContent),
            defaultBindingMode: BindingMode.OneWay);

    public static readonly StyledProperty<IBrush?> SplitterLineBrushProperty =
        AvaloniaProperty.Register<SplitPane, IBrush?>(
            nameof(SplitterLineBrush),
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Defaults to Hidden, so the line is only drawn once a visibility mode is chosen.
    /// </summary>
    public static readonly StyledProperty<SplitterLineVisibility> SplitterLineVisibilityProperty =
        AvaloniaProperty.Register<SplitPane, SplitterLineVisibility>(
            nameof(SplitterLineVisibility),
            SplitterLineVisibility.Hidden,
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Derived in the constructor from SplitterLineVisibility and AllowResize, and set only through
    /// the private setter.
    /// </summary>
    public static readonly StyledProperty<bool> IsSplitterLineVisibleProperty =
        AvaloniaProperty.Register<SplitPane, bool>(
            nameof(IsSplitterLineVisible),
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Receives the pane lengths when a drag ends and returns the lengths to apply; with no command
    /// set, the lengths are written to the contents directly.
    /// </summary>
    public static readonly StyledProperty<ReactiveCommand<(CommonGridLength Former, CommonGridLength Latter),
            (CommonGridLength Former, CommonGridLength Latter)>?>
        DragCompletedCommandProperty =
            AvaloniaProperty
                .Register<SplitPane, ReactiveCommand<(CommonGridLength Former, CommonGridLength Latter),
                    (CommonGridLength Former, CommonGridLength Latter)>?>(
                    nameof(DragCompletedCommand),
                    defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    ///     Gets the <see cref="GridSplitter"/> found in the template.
    /// </summary>
    protected GridSplitter? Splitter { get; private set; }

    /// <summary>
    ///     Gets or sets the DragCompleted command.
    /// </summary>
    public ReactiveCommand<(CommonGridLength Former, CommonGridLength Latter),
            (CommonGridLength Former, CommonGridLength Latter)>?
        DragCompletedCommand
    {
        get => GetValue(DragCompletedCommandProperty);
        set => SetValue(DragCompletedCommandProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value that indicates whether resizing via the <see cref="GridSplitter"/> is allowed.
    /// </summary>
    public bool AllowResize
    {
        get => GetValue(AllowResizeProperty);
        set => SetValue(AllowResizeProperty, value);
    }

    /// <summary>
    ///     Gets or sets the former content.
    /// </summary>
    public SplitPaneContent? FormerContent
    {
        get => GetValue(FormerContentProperty);
        set => SetValue(FormerContentProperty, value);
    }

    /// <summary>
    ///     Gets or sets the latter content.
    /// </summary>
    public SplitPaneContent? LatterContent
    {
        get => GetValue(LatterContentProperty);
        set => SetValue(LatterContentProperty, value);
    }

    /// <summary>
    ///     Gets or sets the splitter line brush.
    /// </summary>
    public IBrush? SplitterLineBrush
    {
        get => GetValue(SplitterLineBrushProperty);
        set => SetValue(SplitterLineBrushProperty, value);
    }

    /// <summary>
    ///     Gets or sets the visibility of the splitter.
    /// </summary>
    public SplitterLineVisibility SplitterLineVisibility
    {
        get => GetValue(SplitterLineVisibilityProperty);
        set => SetValue(SplitterLineVisibilityProperty, value);
    }

    /// <summary>
    ///     Gets a value that indicates whether the <see cref="SplitterLineBrush"/> is visible.
    /// </summary>
    public bool IsSplitterLineVisible
    {
        get => GetValue(IsSplitterLineVisibleProperty);
        private set => SetValue(IsSplitterLineVisibleProperty, value);
    }

    protected SplitPane()
    {
        // Mirrors each public Length into InternalLength so a drag always starts from the last
        // committed length. The subscription dereferences the content without a null check, so
        // both contents are expected to be set.
        this.WhenAnyValue(x => x.FormerContent!.Length)
            .Subscribe(length => { FormerContent!.InternalLength = length; });
        this.WhenAnyValue(x => x.LatterContent!.Length)
            .Subscribe(length => { LatterContent!.InternalLength = length; });

        // Recomputed whenever either input changes, so toggling AllowResize also updates the line
        // with VisibleWhenResizeAllowed.
        this.WhenAnyValue(
                x => x.SplitterLineVisibility,
                x => x.AllowResize)
            .Subscribe(val => { IsSplitterLineVisible = ShouldSplitterLineBeVisible(val); });
    }

    /// <summary>
    ///     Checks whether the <see cref="SplitterLineBrush"/> is visible in the
    ///     current constellation.
    /// </summary>
    /// <param name="val">The parameters.</param>
    /// <returns>True if the splitter should be visible.</returns>
    private static bool ShouldSplitterLineBeVisible((SplitterLineVisibility SplitterLineVisibility, bool AllowResize)
        val) =>
        val.SplitterLineVisibility == SplitterLineVisibility.Visible ||
        val.SplitterLineVisibility == SplitterLineVisibility.VisibleWhenResizeAllowed &&
        val.AllowResize;

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // The splitter is looked up after base.OnApplyTemplate, so it comes from the template just
        // applied; without one, drags are never reported.
        Splitter = this.FindDescendantOfType<GridSplitter>();

        if (Splitter != null)
        {
            Splitter.DragCompleted += (_, _) => { OnDragCompleted(); };
        }

        // Both contents are added as logical children, so they are expected to be non-null when
        // the template is applied.
        LogicalChildren.Add(FormerContent!);
        LogicalChildren.Add(LatterContent!);
    }

    /// <summary>
    ///     Updates the lengths of the split contents.
    /// </summary>
    protected void OnDragCompleted()
    {
        // Has an external command been specified?
        if (DragCompletedCommand != null)
        {
            // The command gets the lengths reached during the drag. Its result overwrites only
            // InternalLength, and the public Length stays as it was unless the command's caller
            // changes it.
            DragCompletedCommand.Execute((FormerContent!.InternalLength, LatterContent!.InternalLength))
                .Subscribe(tuple =>
                {
                    FormerContent.InternalLength = tuple.Former;
                    LatterContent.InternalLength = tuple.Latter;
                });
        }
        else
        {
            // Without a command, the dragged lengths become the public lengths, which the
            // constructor subscription then copies back to InternalLength.
            FormerContent!.Length = FormerContent.InternalLength;
            LatterContent!.Length = LatterContent.InternalLength;
        }
    }
}
