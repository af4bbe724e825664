/*
 * Routes asset create, update and delete commands through a flow object. Each command is the same
 * triple of unrun delegates: register the change in the asset change store, call the web commands,
 * then call the local commands. Each method also builds an audit context tagged with its own
 * operation type. The asset change store and audit store are built once in the constructor and
 * shared by all three methods.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport.Audit;

namespace Pelberia.Data.Composition.OfflineSupport
{
	using Asset = LanvaLix.Assets.Asset;
	internal class AssetsCommands : IDataAssetsCommands
	{
		public AssetsCommands(IDataAssetsCommands localCommands,
			IDataAssetsCommands webCommands,
			IChangesStoreFactory changesStoreFactory,
			IAuditStoreFactory auditStoreFactory,
			IFlow flow)
		{
			_localCommands = localCommands;
			_webCommands = webCommands;
			_flow = flow ?? throw new ArgumentNullException(nameof(flow));

			_assetChanges = changesStoreFactory.CreateAssetChangesStore();
			_auditStore = auditStoreFactory.CreateAssetAuditStore();
		}

		public async Task Create(Asset asset)
		{
			var auditContext = new AuditContext<Asset>(OperationMode.OnDemand,
				OperationType.Add, _auditStore, new[] {asset});

			await _flow.ProcessCommand(_assetChanges, () => _assetChanges.RegisterAdd(asset),
				() => _webCommands.Create(asset),
				() => _localCommands.Create(asset), auditContext);
		}

		public async Task Delete(string id)
		{
			// Unlike Create and Update, the audited item here is the id string rather than an
			// Asset, since delete receives only the id.
			var auditContext = new AuditContext<Asset>(OperationMode.OnDemand,
				OperationType.Delete, _auditStore, new[] {id});
			await _flow.ProcessCommand(_assetChanges, () => _assetChanges.RegisterDelete(id),
				() => _webCommands.Delete(id),
				() => _localCommands.Delete(id), auditContext);
		}

		public async Task Update(Asset asset)
		{
			var auditContext = new AuditContext<Asset>(OperationMode.OnDemand,
				OperationType.Update, _auditStore, new[] {asset});
			await _flow.ProcessCommand(_assetChanges, () => _assetChanges.RegisterUpdate(asset),
				() => _webCommands.Update(asset),
				() => _localCommands.Update(asset), auditContext);
		}

		private readonly IDataAssetsCommands _localCommands;
		private readonly IDataAssetsCommands _webCommands;
		private readonly IChangesStore<LanvaLix.Assets.Asset> _assetChanges;
		private readonly IAuditStore<LanvaLix.Assets.Asset> _auditStore;
		private readonly IFlow _flow;
	}
}
