/*
 * Holds the set of edit ids marked unseen, loaded from user configuration by Refresh. Refresh must
 * run before any other member, or those members throw InvalidOperationException. Marking replaces
 * the immutable set, and only when the marking returns ids does it persist the new set and publish
 * an UnseenChange.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using System.Reactive.Subjects;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Services.ObjectMarking;

public class UnseenEditsMarkerService(IUserConfigurationService userConfigurationService) : ServiceBase, IUnseenEditsMarkerService, IUnseenEditsQuery
{
    private readonly IUserConfigurationService _userConfigurationService = userConfigurationService ??
                                                                     throw new ArgumentNullException(
                                                                         nameof(userConfigurationService));

    /// <summary>
    /// Null until the first Refresh; ThrowIfNotInitialized relies on this to detect the missing
    /// call.
    /// </summary>
    private ImmutableHashSet<string>? _markedObjects;
    private readonly Subject<UnseenChange> _unseenChangesSubject = new();
    public IObservable<UnseenChange> UnseenChanges => _unseenChangesSubject;

    /// <summary>
    /// Calling Refresh again discards the in-memory set and reloads the stored one; a null stored
    /// value becomes an empty set, so the field is never null afterwards.
    /// </summary>
    public void Refresh() =>
        _markedObjects = _userConfigurationService.Options.Current.UnseenEditsOptions.UnseenEditIds ??
                         ImmutableHashSet<string>.Empty;

    public IEnumerable<string> GetAllUnseenEditIds()
    {
        ThrowIfNotInitialized();
        return _markedObjects.AsEnumerable();
    }

    public bool IsUnseen(string editId)
    {
        ThrowIfNotInitialized();
        return _markedObjects.Contains(editId);
    }

    public async Task MarkAsUnseen(string[] editIds)
    {
        ThrowIfNotInitialized();
        using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.MarkAsUnseen);
        (_markedObjects, var addedItems) = _markedObjects.Add(editIds);
        if (addedItems.Any())
        {
            await Save(_markedObjects);
            NotifyUnseenChange(addedItems, true);
            activity?.SetStatus(ActivityStatusCode.Ok);
        }
        // The tag is set on every call, so a call that changes nothing records a count of 0;
        // activity is null-checked because StartActivity can return null.
        activity?.SetTag(Keys.Properties.ItemsCount, addedItems.Count);
    }

    public async Task MarkAsSeen(string[] editIds)
    {
        ThrowIfNotInitialized();
        using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.MarkAsSeen);
        (_markedObjects, var removedItems) = _markedObjects.Remove(editIds);
        if (removedItems.Any())
        {
            await Save(_markedObjects);
            NotifyUnseenChange(removedItems, false);
            activity?.SetStatus(ActivityStatusCode.Ok);
        }
        activity?.SetTag(Keys.Properties.ItemsCount, removedItems.Count);
    }

    private async Task Save(ImmutableHashSet<string> snapshotItems)
    {
        // The options are updated before saving, so the persisted value is the snapshot just
        // produced.
        _userConfigurationService.Options.Current.Update(x => x.UnseenEditIds = snapshotItems);
        await _userConfigurationService.SaveUnseenEditsOptions();
    }

    private void NotifyUnseenChange(IReadOnlyCollection<string> editIds, bool isUnseen)
    {
        // isUnseen is true for ids just marked unseen and false for ids just marked seen.
        _unseenChangesSubject.OnNext(new UnseenChange(editIds, isUnseen));
    }

    private void ThrowIfNotInitialized()
    {
        if (_markedObjects == null)
        {
            throw new InvalidOperationException("Refresh should be called at least once before calling other methods.");
        }
    }
}
