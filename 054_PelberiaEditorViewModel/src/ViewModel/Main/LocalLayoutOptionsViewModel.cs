/*
 * Holds a side pane's width and expanded state and handles the end of a splitter drag. If the
 * right pane is dragged narrower than 30 units, it collapses and keeps its last stored width.
 * Otherwise the new width is stored.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Helper;

namespace Pelberia.Editor.ViewModel.ViewModel.Main;

public partial class LocalLayoutOptionsViewModel : ReactiveObject
{
    private const double CollapsePaneThreshold = 30;

    public ReactiveCommand<(CommonGridLength left, CommonGridLength right), (CommonGridLength left, CommonGridLength right)> PaneDragCompleted { get; }

    [Reactive]
    public partial CommonGridLength PaneWidth { get; set; }

    [Reactive]
    public partial bool IsPaneExpanded { get; set; }

    public LocalLayoutOptionsViewModel()
    {
        PaneDragCompleted = ReactiveCommand.Create<(CommonGridLength, CommonGridLength), (CommonGridLength, CommonGridLength)>(tuple =>
        {
            var (left, right) = tuple;
            // For example, with a stored width of 250 and a drag that ends at 20, the pane
            // collapses and the returned pair carries 250, so reopening it restores that width.
            if (right.Value < CollapsePaneThreshold)
            {
                IsPaneExpanded = false;
                return (left, PaneWidth);
            }

            PaneWidth = right;
            return tuple;
        });
    }
}
