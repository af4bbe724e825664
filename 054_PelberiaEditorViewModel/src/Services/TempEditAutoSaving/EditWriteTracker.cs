/*
 * Calls a callback whenever the data aggregator reports a write belonging to the edit whose id the
 * supplied function currently returns. It matches clip, clip arrangement and edit writes, event
 * tag changes and text overlay changes. Clips of that edit seen in clip and arrangement changes
 * are cached by clip id, so events that carry only clip ids, sport events or overlay ids can still
 * be traced back to the edit. The edit id is read again on every check, so switching edits takes
 * effect at once, and a null id matches nothing. Disposing ends all subscriptions.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Data.Comparers;
using Pelberia.Data;
using Pelberia.Data.Commands;

namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;

internal sealed class EditWriteTracker : IDisposable
{
    private readonly Func<string?> _getEditId;
    private readonly Action _onWrite;
    /// <summary>
    /// Concurrent because the aggregator streams may deliver events on different threads. Entries
    /// are never removed; IsOwnClip re-checks each cached clip against the current edit.
    /// </summary>
    private readonly ConcurrentDictionary<string, CustomerClipState> _clips = [];
    private readonly CompositeDisposable _subscriptions = [];

    public EditWriteTracker(IDataAggregator dataAggregator, Func<string?> getEditId, Action onWrite)
    {
        ArgumentNullException.ThrowIfNull(dataAggregator);
        ArgumentNullException.ThrowIfNull(onWrite);

        _getEditId = getEditId ?? throw new ArgumentNullException(nameof(getEditId));
        _onWrite = onWrite;

        _subscriptions.Add(dataAggregator.ClipChanges.Subscribe(RememberClip));
        _subscriptions.Add(dataAggregator.ClipArrangementChanges.Subscribe(RememberClips));
        _subscriptions.Add(dataAggregator.ClipWrites
            .Where(IsOwnClip)
            .Subscribe(_ => _onWrite()));
        _subscriptions.Add(dataAggregator.ClipArrangementWrites
            .Where(IsOwnClipArrangement)
            .Subscribe(_ => _onWrite()));
        // Edit writes are ignored while SystemWriteScope.IsEditWriteTrackingSuppressed is true.
        _subscriptions.Add(dataAggregator.EditWrites
            .Where(edit => IsOwnEdit(edit.Data?.Id) && !SystemWriteScope.IsEditWriteTrackingSuppressed)
            .Subscribe(_ => _onWrite()));
        // A tag change counts if any of its tags refers to the event of a cached clip of this
        // edit.
        _subscriptions.Add(dataAggregator.EventTagsChanges
            .Where(operation => operation.Tags?.Any(IsOnOwnClipEvent) == true)
            .Subscribe(_ => _onWrite()));
        _subscriptions.Add(dataAggregator.TextOverlaysChanges
            .Where(IsOwnClipOverlay)
            .Subscribe(_ => _onWrite()));
    }

    public void Dispose()
    {
        _subscriptions.Dispose();
    }

    private bool IsOwnEdit(string? editId)
    {
        var currentEditId = _getEditId();
        return currentEditId is not null && currentEditId == editId;
    }

    private bool IsOwnClip(CustomerClipState clip) => IsOwnEdit(clip?.Data?.CustomerClip?.Edit?.Id);

    private bool IsOwnClipArrangement(CustomerClipOperation operation)
    {
        // An arrangement matches by its own edit id, or if any of its clip ids is a cached clip of
        // this edit.
        return IsOwnEdit(operation.EditId) ||
               (operation.ClipIds?.Any(clipId => clipId is not null && _clips.TryGetValue(clipId, out var cachedClip) && IsOwnClip(cachedClip)) ?? false);
    }

    private bool IsOnOwnClipEvent(LanvaLix.Tagging.EventTag tag)
    {
        // Events are compared with SportEventRefEqualityComparer, and the check scans every cached
        // clip.
        return tag?.Event is { } tagEvent &&
               _clips.Values.Any(clip => IsOwnClip(clip) && SportEventRefEqualityComparer.Instance.Equals(clip.Data.CustomerClip.Event, tagEvent));
    }

    private bool IsOwnClipOverlay(TextOverlayState overlay)
    {
        var clipId = overlay?.Data?.Clip?.Id;
        // When the overlay names its clip, a direct cache lookup decides. Otherwise it falls back
        // to searching the cached clips for one whose TextOverlay has the same id.
        if (clipId is not null)
        {
            return _clips.TryGetValue(clipId, out var cachedClip) && IsOwnClip(cachedClip);
        }

        var overlayId = overlay?.Data?.Id;
        return overlayId is not null &&
               _clips.Values.Any(clip => IsOwnClip(clip) && clip.Data.TextOverlay?.Id == overlayId);
    }

    private void RememberClips(CustomerClipOperation operation)
    {
        foreach (var clip in operation.Clips ?? Array.Empty<CustomerClipState>())
        {
            RememberClip(clip);
        }
    }

    private void RememberClip(CustomerClipState clip)
    {
        var clipId = clip?.Data?.CustomerClip?.Id;
        // Only clips of the current edit are cached, and a later state for the same id replaces
        // the earlier one.
        if (clipId is null || !IsOwnClip(clip))
        {
            return;
        }

        _clips[clipId] = clip;
    }
}
