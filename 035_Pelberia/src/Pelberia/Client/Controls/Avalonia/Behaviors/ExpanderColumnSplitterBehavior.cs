/*
 * Shrinks the Grid column holding an Expander while the Expander is collapsed or hidden. Once it
 * is both expanded and visible, the column's saved width and minimum width are restored. One
 * ReactiveUI stream watches IsExpanded and IsVisible together, the saved fields carry state
 * between its emissions, and OnDetaching disposes the stream and clears them.
 */
using System;

using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

using ReactiveUI;

using System.Reactive.Linq;

namespace Pelberia.Client.Controls.Avalonia.Behaviors;

public class ExpanderColumnSplitterBehavior : Behavior<Expander>
{
    private GridLength? _savedColumnWidth = null;
    private IDisposable? _isExpandedDisposable = null;
    private double _savedMinWidth = 0;

    protected override void OnAttached()
    {       
        base.OnAttached();

        // The column index and parent are reread on every emission. The Where below drops
        // emissions when the Expander's parent is not a Grid or its column index has no matching
        // ColumnDefinition.
        _isExpandedDisposable = AssociatedObject.WhenAny(o => o.IsExpanded, o => o.IsVisible,
            (exp, vis) => new
            {
                IsExpanded = exp.Value && vis.Value,
                ColumnIndex = Grid.GetColumn(exp.Sender),
                ParentGrid = exp.Sender.Parent as Grid
            })
            .Where(o => o.ParentGrid != null && o.ParentGrid.ColumnDefinitions.Count > o.ColumnIndex)
            .Do(val =>
            {
                if (!val.IsExpanded)
                {
                    // Saving only when nothing is saved keeps a second collapse, such as hiding
                    // while already collapsed, from overwriting the real width with Auto. Example:
                    // a width of 200* is saved, set to Auto, stays saved through the hide, and is
                    // restored as 200*.
                    if (!_savedColumnWidth.HasValue)
                    {
                        _savedColumnWidth = val.ParentGrid!.ColumnDefinitions[val.ColumnIndex].Width;
                        _savedMinWidth = val.ParentGrid!.ColumnDefinitions[val.ColumnIndex].MinWidth;
                    }
                    val.ParentGrid!.ColumnDefinitions[val.ColumnIndex].Width = GridLength.Auto;
                    val.ParentGrid!.ColumnDefinitions[val.ColumnIndex].MinWidth = 0;
                }
                else
                {
                    // With nothing saved, as on an initial expanded emission, the column is left
                    // untouched.
                    if (_savedColumnWidth.HasValue)
                    {
                        val.ParentGrid!.ColumnDefinitions[val.ColumnIndex].Width = _savedColumnWidth.Value;
                        val.ParentGrid!.ColumnDefinitions[val.ColumnIndex].MinWidth = _savedMinWidth;
                        // Clearing lets the next collapse save the width current at that time.
                        _savedColumnWidth = null;
                    }
                }
            })
            .Subscribe();
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        // Clearing the saved values lets a later attach start fresh.
        _isExpandedDisposable?.Dispose();
        _isExpandedDisposable = null;
        _savedColumnWidth = null;
        _savedMinWidth = 0;
    }

}
