/*
 * Handles watch reports along two paths. Video-watched reports go straight to the web service and
 * only while connected. Clip-watched reports are registered in a change store and written locally,
 * and each of those steps runs through IOffline.TryCommand.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Web;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport
{
    internal class CommonCommands : IDataCommonCommands
    {
        private readonly IDataCommonCommands _localCommands;
        private readonly IDataCommonCommands _webCommands;
        private readonly IOnline _online;
        private readonly IOffline _offline;
        private readonly IFlow _flow;
        private readonly IChangesStore<ClipWatchedEntity> _clipWatchedChanges;

        public CommonCommands(IDataCommonCommands localCommands, IDataCommonCommands webCommands, IChangesStoreFactory changesStoreFactory, IAuditStoreFactory auditStoreFactory, IOnline online, IOffline offline, IFlow flow)
        {
            _localCommands = localCommands;
            _webCommands = webCommands;
            _online = online ?? throw new ArgumentNullException(nameof(online));
            _offline = offline;
            _flow = flow;
            _clipWatchedChanges = changesStoreFactory.CreateClipWatchedChangesStore();
        }
        #region IDataCommonCommands

        public async Task ReportVideoWatched(uint? awareAssetId, uint customerId, string hyperAssetId, uint possessionEventId, string source)
        {
            // When not connected, the report is dropped without an error and nothing is queued for
            // later.
            if (!_online.IsConnected)
                return;
            // TryQuery needs a result value, so the web call, which has none, is wrapped and
            // returns Unit.Default.
            var command = await _online.TryQuery(async () =>
            {
                await _webCommands.ReportVideoWatched(awareAssetId, customerId, hyperAssetId, possessionEventId, source);
                return Unit.Default;
            });
            if (command.Success)
                return;
            // A failed query is raised as a SynergyWebServiceException carrying the method name.
            throw new SynergyWebServiceException(nameof(_webCommands.ReportVideoWatched));
        }

        public async Task ReportClipWatched(ClipWatchedEntity[] clipWatchedData)
        {
            // No web call is made here. The reports are first registered as pending adds and then
            // written locally, each step awaited in its own TryCommand.
            await _offline.TryCommand(() => _clipWatchedChanges.RegisterAdd(clipWatchedData));
            await _offline.TryCommand(() => _localCommands.ReportClipWatched(clipWatchedData));
        }
        #endregion
    }
}
