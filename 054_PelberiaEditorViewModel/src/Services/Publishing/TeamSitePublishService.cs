/*
 * Keeps a cached list of practice sessions to answer whether an edit is published, and publishes
 * or unpublishes edits as practice sessions through the data aggregator. Refresh must run before
 * the query methods, which throw while the cache is null; the aggregator change handler loads the
 * cache itself when needed. Cache changes from a publish and from pushed aggregator changes are
 * announced on PublishChanges. Publish and Unpublish throw when offline, but catch other failures,
 * log them and show an error dialog instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using Pelberia.Client;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Telemetry;
using LanvaLix.Editor;

using static Pelberia.Editor.ViewModel.Telemetry.Keys;

namespace Pelberia.Editor.ViewModel.Services.Publishing
{
    public partial class TeamSitePublishService : ITeamSitePublishService
    {
        private readonly IDataProvider _dataProvider;
        private readonly IDataAggregator _dataAggregator;
        private readonly IOnline _online;
        private readonly ITeamSitePublishAdapter _teamSitePublishAdapter;
        private readonly IDialogService _dialogService;
        private readonly ITagHierarchyRepository _tagHierarchyRepository;
        private readonly IApplication _application;

        /// <summary>
        /// Exposes the subject only as an observable, so callers can subscribe but not push
        /// changes.
        /// </summary>
        public IObservable<PublishChange> PublishChanges => _publishChangesSubject;

        private readonly Subject<PublishChange> _publishChangesSubject = new Subject<PublishChange>();

        /// <summary>
        /// Null until Refresh or the first pushed change loads it; ThrowIfNotInitialized treats
        /// null as not loaded, while an empty list counts as loaded.
        /// </summary>
        private List<PracticeSession> _practiceSessions;
        private string[] _boxScoreHierarchyIds;

        /// <summary>
        /// The ids of the hierarchies of the box score perspective, read from the repository once.
        /// </summary>
        private string[] BoxScoreHierarchyIds =>
            _boxScoreHierarchyIds ??= _tagHierarchyRepository.Get().GetBoxScoreHierarchies().Select(h => h.Id).ToArray();

        public TeamSitePublishService(
            IDataProvider dataProvider,
            IDataAggregator dataAggregator,
            IOnline online,
            ITeamSitePublishAdapter teamSitePublishAdapter,
            IDialogService dialogService,
            ITagHierarchyRepository tagHierarchyRepository,
            IApplication application)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            _dataAggregator = dataAggregator ?? throw new ArgumentNullException(nameof(dataAggregator));
            _online = online ?? throw new ArgumentNullException(nameof(online));
            _teamSitePublishAdapter = teamSitePublishAdapter ?? throw new ArgumentNullException(nameof(teamSitePublishAdapter));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _tagHierarchyRepository = tagHierarchyRepository ?? throw new ArgumentNullException(nameof(tagHierarchyRepository));
            _application = application;

            // syncing from TeamSite
            _dataAggregator.PracticeSessionChanges.SubscribeAsync(OnPracticeSessionChanged);
        }

        public async Task Refresh()
        {
            // Replaces the whole cache, discarding entries added or stamped by pushed changes
            // since the last load.
            _practiceSessions = await _dataProvider.PracticeSessions.GetAll().ToList();
        }

        /// <summary>
        /// Needs no loaded cache. Returns true when any tag on any of the edit's clips lies in a
        /// box score hierarchy; an edit with no clips or no such tags gives false.
        /// </summary>
        public async Task<bool> IsValidForPublish(CustomerEditState editState)
        {
            var clips = await _dataProvider.Clips.GetClips(editState.Data.Id);
            var editTags = clips.SelectMany(c => c.Data.Tags);

            return editTags
                .InHierarchy(BoxScoreHierarchyIds)
                .Any();
        }

        /// <summary>
        /// Requires a loaded cache even though the result does not read it. Whether the edit is
        /// already published is not checked.
        /// </summary>
        public bool CanPublish(CustomerEditState edit)
        {
            ArgumentNullException.ThrowIfNull(edit, nameof(edit));
            ThrowIfNotInitialized();

            return _online.IsConnected
                && edit.Data.EditType == EditType.Practice
                && !edit.GetIsLiveGame();
        }

        public bool CanUnpublish(IEnumerable<CustomerEditState> edits)
        {
            ArgumentNullException.ThrowIfNull(edits, nameof(edits));
            ThrowIfNotInitialized();

            // True when at least one edit is published; an empty sequence gives false.
            return _online.IsConnected
                && edits.Any(IsPublished);
        }

        public bool IsPublished(CustomerEditState edit)
        {
            ArgumentNullException.ThrowIfNull(edit, nameof(edit));
            ThrowIfNotInitialized();

            // Linear search of the cache by edit id.
            return FindSession(edit.Data.Id) is not null;
        }

        public async Task<bool> Publish(CustomerEditState edit, PublishPracticeSessionData practiceSessionData)
        {
            // Checked before CanPublish so an offline call gets NotSupportedInOfflineModeException
            // rather than the InvalidOperationException below. Both throws sit outside the try and
            // reach the caller.
            if (!_online.IsConnected)
            {
                throw new NotSupportedInOfflineModeException("Operation cannot execute because Editor failed to establish connectivity.", nameof(Publish));
            }

            if (!CanPublish(edit))
            {
                throw new InvalidOperationException("Cannot be called when CanPublish is false.");
            }

            using var activity = OpenTelemetryClient.Instance.StartActivity(Activities.Edit.TeamSitePublish);
            activity?.SetTag(Properties.EditId, edit.Data.Id);

            try
            {
                // The edit is read again from the data provider rather than built from the passed
                // state.
                var editNew = await _dataProvider.Edits.Get(edit.Data.Id);
                var clips = await _dataProvider.Clips.GetClips(edit.Data.Id);
                var createRequest = _teamSitePublishAdapter.CreatePracticeSession(editNew, practiceSessionData, clips);

                await _dataAggregator.PracticeSessions.Create(createRequest);

                // Reads the session back by edit id to confirm it exists; a null result means
                // false and an error status on the activity.
                var practiceSession = await _dataProvider.PracticeSessions.GetByEditId(edit.Data.Id);

                bool isPublished = practiceSession is not null;
                // Updates the cache and notifies subscribers only if the read-back result differs
                // from what the cache holds.
                SynchronizeIfNeeded(edit.Data.Id, practiceSession);

                if (isPublished)
                {
                    activity?.SetStatus(ActivityStatusCode.Ok);
                }
                else
                {
                    activity?.SetStatus(ActivityStatusCode.Error, "PracticeSession was not created");
                }

                return isPublished;
            }
            catch (Exception ex)
            {
                activity?.EnrichFromException(ex, "Error publishing to TeamSite");
                Serilog.Log.Error(ex, "Error publishing to TeamSite");

                await _dialogService.MessageBoxAsync(
                    Strings.PelberiaEditorErrorTitle,
                    Strings.TeamSitePublishFailedMessage);

                return false;
            }
        }

        /// <summary>
        /// Simulate getting noticed a practice-session with the given state of TeamSite
        /// </summary>
        private void SynchronizeIfNeeded(string editId, PracticeSession practiceSession)
        {
            // Acts only when the read-back result and the cache disagree. If both hold a session,
            // or neither does, nothing changes and nothing is announced; a republish of a cached
            // edit leaves its Updated time as it was.
            PracticeSession foundSession = FindSession(editId);

            if (practiceSession is not null && foundSession is null)
            {
                _practiceSessions.Add(practiceSession);
                NotifyPublishChange(editId, isPublished: true);
            }
            else if (practiceSession is null && foundSession is not null)
            {
                _practiceSessions.Remove(foundSession);
                NotifyPublishChange(editId, isPublished: false);
            }
        }

        public async Task Unpublish(IEnumerable<CustomerEditState> edits, bool showMessage = true)
        {
            if (!_online.IsConnected)
            {
                throw new NotSupportedInOfflineModeException("Operation cannot execute because Editor failed to establish connectivity.", nameof(Unpublish));
            }

            using var activity = OpenTelemetryClient.Instance.StartActivity(Activities.Edit.TeamSiteUnpublish);
            // Count() runs outside the try, so a null sequence throws to the caller.
            activity?.SetTag(Properties.ItemsCount, edits.Count());

            try
            {
                int publishedCount = 0;
                int deletedCount = 0;
                bool result = false;
                // IsPublished runs lazily inside the loop, so a cache that was never loaded throws
                // there and is handled by the catch below as a failed unpublish.
                var publishedEdits = edits.Where(IsPublished);

                foreach (var edit in publishedEdits)
                {
                    publishedCount++;

                    if (await _dataAggregator.PracticeSessions.DeleteByEdit(edit.Data.Id))
                    {
                        deletedCount++;
                    }
                }

                // Success means every published edit was deleted. Example: 3 published, 2 deleted
                // gives false. With none published, 0 == 0 gives true and the success message is
                // shown.
                result = deletedCount == publishedCount;

                if (showMessage)
                {
                    string message = result ?
                        Strings.TeamSiteUnpublishedMessage :
                        Strings.TeamSiteUnpublishNonExistMessage;

                    var buttons = new[] { "View", "Close" };
                    int? selectedButton = await _dialogService.MessageBoxAsync(
                                                                  header: Strings.TeamSiteUnpublishHeader,
                                                                  content: message,
                                                                  buttons,
                                                                  format: MessageContentFormat.PlainText);
                    // The dialog returns the index of the chosen button, so only index 0, "View",
                    // opens the practices page; null or "Close" does nothing.
                    if (selectedButton is not null && buttons[selectedButton.Value] == "View")
                    {
                        _application.NavigateToUri("https://apps.practice-portal.example/basketball/practices");
                    }
                }

                // The cache is not changed here; deleted sessions leave it only through the
                // aggregator change handler or a later Refresh.
                if (result)
                {
                    activity?.SetStatus(ActivityStatusCode.Ok);
                }
                else
                {
                    activity?.SetStatus(ActivityStatusCode.Error, "One or more PracticeSession was not deleted");
                }
            }
            catch (Exception ex)
            {
                activity?.EnrichFromException(ex, "Error unpublishing to TeamSite");
                Serilog.Log.Error(ex, "Error unpublishing from TeamSite");

                await _dialogService.MessageBoxAsync(
                    Strings.PelberiaEditorErrorTitle,
                    Strings.TeamSiteUnpublishFailedMessage);
            }
        }

        public DateTime? GetLastPublishedDate(CustomerEditState edit)
        {
            ArgumentNullException.ThrowIfNull(edit, nameof(edit));
            ThrowIfNotInitialized();

            // Null when the edit has no cached session. Pushed changes set Updated to the local
            // UTC time the change was handled.
            return FindSession(edit.Data.Id)?.Updated;
        }

        /// <summary>
        /// Called whenever someone publishes/unpublished an Edit to/from TeamSite
        /// </summary>
        private async Task OnPracticeSessionChanged(PracticeSessionChangeRef change)
        {
            // A pushed change may arrive before any Refresh, so the cache is loaded here on first
            // use.
            if (_practiceSessions is null)
            {
                await Refresh();
            }

            ThrowIfNotInitialized();

            // A delete removes any cache entry and notifies unpublished, even when the edit was
            // not cached.
            if (change.IsDeleted)
            {
                RemovePracticeSession(change.EditId);
                NotifyPublishChange(change.EditId, isPublished: false);
            }
            else
            {
                // A non-delete change is checked against the data provider before it is trusted.
                var practiceSession = await _dataProvider.PracticeSessions.GetByEditId(change.EditId);

                if (practiceSession is not null)
                {
                    // Only the edit id is cached, not the fetched session, and published is
                    // announced even if the edit was already cached.
                    AddOrUpdatePracticeSession(change.EditId);
                    NotifyPublishChange(change.EditId, isPublished: true);
                }
                else
                {
                    Serilog.Log.Warning($"PracticeSessionChangeRef created for {change.EditId}, but DataProvider's PracticeSessions has not record for it");
                    // A non-delete change with no stored record is reported as unpublished, and
                    // any existing cache entry is removed.
                    RemovePracticeSession(change.EditId);
                    NotifyPublishChange(change.EditId, isPublished: false);
                }
            }
        }

        private PracticeSession FindSession(string editId)
        {
            return _practiceSessions.FirstOrDefault(ps => ps.EditId == editId);
        }

        private void AddOrUpdatePracticeSession(string editId)
        {
            var session = FindSession(editId);

            if (session is not null)
            {
                // The cached object is changed in place, so any holder of it sees the new time.
                session.Updated = DateTime.UtcNow;
            }
            else
            {
                var newSession = new PracticeSession
                {
                    EditId = editId,
                    Updated = DateTime.UtcNow
                };

                _practiceSessions.Add(newSession);
            }
        }

        /// <summary>
        /// Does nothing when the edit is not cached.
        /// </summary>
        private void RemovePracticeSession(string editId)
        {
            var session = FindSession(editId);

            if (session is not null)
            {
                _practiceSessions.Remove(session);
            }
        }

        private void NotifyPublishChange(string editId, bool isPublished)
        {
            // Subscribers are called synchronously on the calling thread.
            _publishChangesSubject.OnNext(new PublishChange(editId, isPublished));
        }

        private void ThrowIfNotInitialized()
        {
            if (_practiceSessions is null)
            {
                throw new InvalidOperationException($"Refresh should be called at least once before calling other methods.");
            }
        }
    }
}
