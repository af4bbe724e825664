/*
 * Finds custom edits that have newly been sent to the user. On a fetch, it calls the injected
 * refresh callback only if such an edit is present. After a refresh, it scans the current rows,
 * clears each match's new flag in the backend, and then passes their ids to the notification
 * callback. Both handlers use the same predicate and share no other state.
 */
using Pelberia.Data.Commands;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Data;
using ILogger = Serilog.ILogger;

namespace Pelberia.Editor.ViewModel.Panels
{
    public sealed class FetchedEditsHandler
    {
        private ILogger? _logger;
        private readonly IDataAggregator _dataAggregator;
        private readonly System.Func<Task> _refreshItems;
        private readonly System.Action<IEnumerable<string>> _notifyReceivedEdits;

        /// <summary>
        /// The logger is created on first use with the runtime type as its context, then cached.
        /// </summary>
        private ILogger Logger => _logger ?? (_logger = Log.ForContext(GetType()));

        public FetchedEditsHandler(IDataAggregator dataAggregator, System.Func<Task> refreshItems,
            System.Action<IEnumerable<string>> notifyReceivedEdits)
        {
            _dataAggregator = dataAggregator;
            _refreshItems = refreshItems;
            _notifyReceivedEdits = notifyReceivedEdits;
        }

        /// <summary>
        /// An edit matches only when both hold: its type is CustomEdit and IsNewSentToUser is still
        /// set.
        /// </summary>
        private static bool IsNewReceivedCustomEdit(CustomerEditState editState) => 
            editState.Data.EditType == LanvaLix.Editor.EditType.CustomEdit  &&
                   editState.Data.IsNewSentToUser;

        public async Task HandleEditsFetched(IEnumerable<CustomerEditState> editStates)
        {
            // An empty sequence has no matches, so nothing is refreshed.
            if (editStates.Any(IsNewReceivedCustomEdit) == false)
            {
                Logger.Verbose("No new received custom edits fetched");
                return;
            }

            Logger.Information("Received custom edits fetched, refreshing...");

            await _refreshItems();
        }

        public async Task HandleEditsRefreshed(IEnumerable<CustomerEditRowViewModel> currentEdits)
        {
            var newReceivedCustomEdits = currentEdits
                .Select(x => x.GetModel())
                .Where(IsNewReceivedCustomEdit)
                .ToArray();

            // With no matches, nothing is written to the backend and no notification is sent.
            if (newReceivedCustomEdits.Length == 0)
            {
                Logger.Verbose("No new received custom edits found");
                return;
            }

            // Clear hasNew cchanged in the backend
            await ClearNewFlag(newReceivedCustomEdits);

            // The ids are gathered only after all updates finish, so a failed update throws before
            // any notification.
            var notificationIds = newReceivedCustomEdits
                .Select(x => x.Data.Id)
                .ToArray();

            Logger.Information("Found new received custom edits {Count}, notifying...", notificationIds.Length);

            _notifyReceivedEdits(notificationIds);
        }

        private async Task ClearNewFlag(CustomerEditState[] newReceivedCustomEdits)
        {
            Logger.Verbose("Updating received custom edits, {count}", newReceivedCustomEdits.Length);

            foreach (var editState in newReceivedCustomEdits)
            {
                // The flag is cleared on the state object before it is sent, so the saved update
                // carries false.
                editState.Data.IsNewSentToUser = false;
                // Updates run one at a time. If one throws, the rest are skipped, but earlier
                // edits stay cleared.
                await _dataAggregator.Edits.Update(new[] { editState });
            }
        }
    }
}
