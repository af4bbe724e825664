/*
 * Polls the data provider for chat messages changed since a stored watermark and pushes each found
 * message into the aggregator's chat change stream. Start subscribes to local chat and
 * edit-arrangement changes and ties the polling loop to the user context. Each user-context change
 * cancels the running loop and starts a new one. Loop timing comes from the adaptive-interval base
 * type, fed by StartInterval and Intervals.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.OfflineSupport.Synchronization;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.Services.Syncing
{
    public class ChatMessagesSyncService : Pelberia.Editor.Services.ServiceWithAdaptiveInterval
    {

        public ChatMessagesSyncService(IDataAggregator dataAggregator, IDataProvider dataProvider, IOnline online, ILastSyncStatusProvider lastSyncStatusProvider, IUserContext userContext, TimeProvider timeProvider) : base(timeProvider)
        {
            _dataAggregator = dataAggregator;
            _dataProvider = dataProvider;
            _online = online;
            _lastSyncStatusProvider = lastSyncStatusProvider;
            _userContext = userContext;
        }

        /// <summary>
        /// A new list is built on each read; the base type decides how these eight waits, from 30
        /// seconds to 10 minutes, are applied.
        /// </summary>
        protected override System.Collections.Generic.List<TimeSpan> Intervals
        {
            get 
            { 
                return new ()
                {
                    TimeSpan.FromSeconds(30),
                    TimeSpan.FromSeconds(30),
                    TimeSpan.FromMinutes(1),
                    TimeSpan.FromMinutes(1),
                    TimeSpan.FromMinutes(2),
                    TimeSpan.FromMinutes(3),
                    TimeSpan.FromMinutes(5),
                    TimeSpan.FromMinutes(10),
                };
            }
        }

        protected Task<DateTime?> GetLastModifiedTime()
            => _lastSyncStatusProvider.GetLastModifiedTime(s => s.ChatMessagesSyncLastModifiedTime);

        /// <summary>
        /// A null time leaves the stored watermark untouched.
        /// </summary>
        protected Task SetLastModifiedTime(DateTime? value)
        { 
            if (value is null)
            {
                return Task.CompletedTask;
            }

			return _lastSyncStatusProvider.SetLastModifiedTime(s => s.ChatMessagesSyncLastModifiedTime, value.Value);
        }

        protected override TimeSpan StartInterval => TimeSpan.FromSeconds(10);

        /// <summary>
        /// Start does not start a loop itself; the first loop begins only on the first user-context
        /// change.
        /// </summary>
        public void Start()
        {
            _dataAggregator.ChatMessageChanges?
                .Subscribe(_ => this.NotifyChange())
                .DisposeWith(Disposables);

			_dataAggregator.EditArrangementChanges?
                .Subscribe(EditArrangementChanged)
                .DisposeWith(Disposables);

			// The old loop's token is cancelled by disposing it, and it is removed from
			// Disposables so that collection holds only the live loop.
			_userContext.Changed += () =>
            {
                if (CurrentLoop is not null)
                {
                    Disposables.Remove(CurrentLoop);
                    CurrentLoop.Dispose();
                }

                CurrentLoop = new CancellationDisposable().DisposeWith(Disposables);
                StartLoop(CurrentLoop.Token);
            };
        }

        /// <summary>
        /// The search asks only for messages modified since the last stored time, or for all
        /// messages when none is stored.
        /// </summary>
        protected override async Task DoWorkAsync(CancellationToken stoppingToken)
        {
            var chatMessagesSearchCriteria = new ChatMessagesSearchCriteria
            {
                ModifiedSince = await GetLastModifiedTime()
            };

            var result = (await _dataProvider.ChatMessages.Search(chatMessagesSearchCriteria, stoppingToken)).ToArray();

            // Results fetched while offline are dropped and the watermark stays, so the same range
            // is asked for again on the next run.
            if (_online.IsConnected && result.Length > 0)
            {
                Log.Information("Found {Count} updated chat messages", result.Length);

                // The newest Updated value becomes the next watermark; with messages updated at t1
                // and a later t2, the next search starts from t2. It is stored before the messages
                // are broadcast.
                await SetLastModifiedTime(result.Max(cm => cm.Updated));
                foreach (var item in result)
                {
                    _dataAggregator.ChatMessageChangesObserver?.OnNext(item);
                }
            }
        }

        private void EditArrangementChanged(CustomerEditOperation operation)
        {
            // Only a finished edit operation triggers CancelWait; other states are ignored.
            if (operation.Action == CustomerEditOperation.OperationState.Finished)
            {
                CancelWait(true);
            }
        }

        protected CancellationDisposable? CurrentLoop;

        private IDataAggregator _dataAggregator;
        private IDataProvider _dataProvider;
        private IOnline _online;
        private ILastSyncStatusProvider _lastSyncStatusProvider;
		private IUserContext _userContext;
	}
}
