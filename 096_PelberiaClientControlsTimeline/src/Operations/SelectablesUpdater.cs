/*
 * Applies a rectangular selection area to a list of selectables while limiting how often that
 * happens. Intermediate areas pass through a 250 ms throttle merged with a 1 s sample, so a
 * continuous drag still updates about once a second. Repeated areas are dropped. The final update
 * completes the stream and applies its area at once, on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Client.Skia.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Operations;

public class SelectablesUpdater : IDisposable
{
    private readonly IList<IGraphicallySelectable> _selectables;
    private readonly Subject<SKRect> _selectionAreaChanges = new();
    private readonly IDisposable _subscription;

    public SelectablesUpdater(IList<IGraphicallySelectable> selectables)
    {
        _selectables = selectables;

        _subscription = _selectionAreaChanges
            .Throttle(TimeSpan.FromMilliseconds(250))
            .Merge(_selectionAreaChanges.Sample(TimeSpan.FromMilliseconds(1000)))
            .DistinctUntilChanged()
            .Subscribe(SetSelection);
    }

    public void Update(SKRect selectionArea, bool isFinalUpdate)
    {
        if (isFinalUpdate)
        {
            // After completion the subject ignores further OnNext calls, so an instance serves a
            // single selection gesture.
            _selectionAreaChanges.OnCompleted();
            SetSelection(selectionArea);
        }
        else
        {
            _selectionAreaChanges.OnNext(selectionArea);
        }
    }

    private void SetSelection(SKRect selectionArea)
    {
        var (selected, unselected) = _selectables.Partition(s => s.IsSelectedByArea(selectionArea));

        // Clears the unselected items first, then marks the items whose IsSelectedByArea matched.
        unselected.ForEach(x => x.SetSelection(false));

        selected.ForEach(x => x.SetSelection(true));
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }
}
