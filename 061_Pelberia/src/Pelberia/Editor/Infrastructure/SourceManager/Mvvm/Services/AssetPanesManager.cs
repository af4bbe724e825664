/*
 * Keeps a set of (asset id, placement) pairs under a lock and publishes the asset id after every
 * open or close. Callers can query a pair, or subscribe to learn that an asset's open state may
 * have changed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;

/// <summary>
/// Remembers at which placements each asset's panel is open.
/// </summary>
public class AssetPanesManager : IAssetPanesManager
{
    /// <summary>
    /// One entry per pair, so an asset open at two placements is stored twice; opening the same
    /// pair again adds nothing.
    /// </summary>
    private readonly HashSet<(string AssetId, PanelPlacement Placement)> _opened = new();
    private readonly Subject<string> _assetOpenedChanged = new();

    public IObservable<string> AssetOpenedChanged => _assetOpenedChanged;

    public void OpenedAt(string assetId, PanelPlacement placement)
    {
        lock (_opened)
        {
            _opened.Add((assetId, placement));
        }

        // Published outside the lock, so subscribers never run while holding it. It fires even
        // when the pair was already present or, on close, absent.
        _assetOpenedChanged.OnNext(assetId);
    }

    public void ClosedAt(string assetId, PanelPlacement placement)
    {
        lock (_opened)
        {
            _opened.Remove((assetId, placement));
        }

        _assetOpenedChanged.OnNext(assetId);
    }

    public bool IsOpenedAt(string assetId, PanelPlacement placement)
    {
        lock (_opened)
        {
            return _opened.Contains((assetId, placement));
        }
    }
}
