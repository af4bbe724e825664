using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Themes.Avalonia.Extensions;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// A <see cref="SplitPane"/> laid out left to right: the former content, a splitter, then the
/// latter content. Each column takes its content's length and minimum width (or its collapsed length while the
/// content is empty); a drag writes the new widths back before the pane reports them.
/// </summary>
public class HorizontalSplitPane : SplitPane
{
    public HorizontalSplitPane()
    {
        Template = new FuncControlTemplate<HorizontalSplitPane>((pane, _) => pane.BuildLayout());
    }

    private Grid BuildLayout()
    {
        var grid = new Grid();
        var formerColumn = new ColumnDefinition();
        var latterColumn = new ColumnDefinition();
        grid.ColumnDefinitions.Add(formerColumn);
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(latterColumn);

        AddContent(grid, FormerContent, formerColumn, 0);
        AddContent(grid, LatterContent, latterColumn, 2);

        var splitter = new GridSplitter
        {
            Width = 4,
            ResizeDirection = GridResizeDirection.Columns,
            HorizontalAlignment = HorizontalAlignment.Stretch,
        };
        Grid.SetColumn(splitter, 1);
        splitter.Bind(IsEnabledProperty, this.GetObservable(AllowResizeProperty));
        this.GetObservable(IsSplitterLineVisibleProperty)
            .CombineLatest(this.GetObservable(SplitterLineBrushProperty))
            .Subscribe(x => splitter.Background = x.First ? x.Second ?? Brushes.Gray : Brushes.Transparent);
        // Runs before the pane's own handler (subscribed once the template is applied), so the
        // pane reports the widths the drag left.
        splitter.DragCompleted += (_, _) =>
        {
            if (FormerContent != null)
                FormerContent.InternalLength = formerColumn.Width.ToCommonGridLength();
            if (LatterContent != null)
                LatterContent.InternalLength = latterColumn.Width.ToCommonGridLength();
        };
        grid.Children.Add(splitter);
        return grid;
    }

    private static void AddContent(Grid grid, SplitPaneContent? content, ColumnDefinition column, int index)
    {
        if (content == null)
            return;

        Grid.SetColumn(content, index);
        column.MinWidth = content.MinWidth;
        content.GetObservable(SplitPaneContent.InternalLengthProperty)
            .CombineLatest(content.GetObservable(SplitPaneContent.IsEmptyProperty))
            .Subscribe(x => column.Width = x.Second && content.CollapsedLength != default
                ? content.CollapsedLength
                : x.First.ToAvGridLength());
        grid.Children.Add(content);
    }
}
