/*
 * Supplies the row and column variants of a split pane behavior for a Grid. ColumnOrRowInfo
 * records one pane's control, its normal and collapsed definitions, and its index. The two
 * concrete behaviors fill in the hooks of BaseSplitPaneBehavior for columns or rows: building the
 * info object, making a collapsed definition, returning the grid's definition list, and setting
 * Grid.Column or Grid.Row on a control.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Collections;
using Avalonia.Controls.Presenters;
using Avalonia.LogicalTree;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

/// <summary>
/// Cannot change after construction, since all four values are get-only and set once in the
/// constructor.
/// </summary>
public class ColumnOrRowInfo<TDefinition> where TDefinition : DefinitionBase
{
    public Control Control { get; }
    public TDefinition Definition { get; }
    public TDefinition CollapsedDefinition { get; }
    public int Index { get; }

    public ColumnOrRowInfo(Control control, TDefinition definition, TDefinition collapsedDefinition, int index)
    {
        Control = control;
        Definition = definition;
        CollapsedDefinition = collapsedDefinition;
        Index = index;
    }
}

public class ColumnInfo : ColumnOrRowInfo<ColumnDefinition>
{
    public ColumnInfo(Control control, ColumnDefinition definition, ColumnDefinition collapsedDefinition, int index) : base(control, definition, collapsedDefinition, index)
    {
    }
}

public class RowInfo : ColumnOrRowInfo<RowDefinition>
{
    public RowInfo(Control control, RowDefinition definition, RowDefinition collapsedDefinition, int index) : base(control, definition, collapsedDefinition, index)
    {
    }
}

public class HorizontalSplitPaneBehavior : BaseSplitPaneBehavior<ColumnInfo, ColumnDefinition>
{
    protected override ColumnInfo CreateInfo(Control control, ColumnDefinition definition, ColumnDefinition collapsedDefinition, int index)
    {
        return new ColumnInfo(control, definition, collapsedDefinition, index);
    }

    protected override ColumnDefinition? GetCollapsedDefinition(ContentPresenter container)
    {
        // When the split pane's CollapsedLength equals the default GridLength, null is returned
        // and no collapsed column is created. Otherwise the new column gets that length.
        var collapsedLength = GetSplitPane(container).CollapsedLength;
        return collapsedLength == default ? null : new ColumnDefinition(collapsedLength);
    }

    protected override DefinitionList<ColumnDefinition>? GetDefinitionsFromAssociatedObject()
    {
        // Returns null when no Grid is attached, through the null-conditional access.
        return AssociatedObject?.ColumnDefinitions;
    }

    protected override void UpdateGridRowOrColumnAttachedProperty(Control control, int index)
    {
        Grid.SetColumn(control, index);
    }
}

public class VerticalSplitPaneBehavior : BaseSplitPaneBehavior<RowInfo, RowDefinition>
{
    protected override RowInfo CreateInfo(Control control, RowDefinition definition, RowDefinition collapsedDefinition, int index)
    {
        return new RowInfo(control, definition, collapsedDefinition, index);
    }

    protected override RowDefinition? GetCollapsedDefinition(ContentPresenter container)
    {
        // Applies the same rule as the horizontal variant, but to rows.
        var collapsedLength = GetSplitPane(container).CollapsedLength;
        return collapsedLength == default ? null : new RowDefinition(collapsedLength);
    }

    protected override DefinitionList<RowDefinition>? GetDefinitionsFromAssociatedObject()
    {
        return AssociatedObject?.RowDefinitions;
    }

    protected override void UpdateGridRowOrColumnAttachedProperty(Control control, int index)
    {
        Grid.SetRow(control, index);
    }
}
