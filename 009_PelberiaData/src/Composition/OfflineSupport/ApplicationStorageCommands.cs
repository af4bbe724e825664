/*
 * Routes an application-data update through a flow object. The flow receives three unrun delegates
 * (a change-store registration, a server call and a local call) plus an audit record. The
 * constructor builds the change store and the audit store once from the factories, and every
 * update reuses them.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;

namespace Pelberia.Data.Composition.OfflineSupport
{
	internal class ApplicationStorageCommands : IDataApplicationStorageCommands
	{
		public ApplicationStorageCommands(IDataApplicationStorageCommands localCommands,
			IDataApplicationStorageCommands webCommands,
			IChangesStoreFactory changesStoreFactory,
			IAuditStoreFactory auditStoreFactory,
			IFlow flow)
		{
			_localCommands = localCommands;
			_webCommands = webCommands;
			_flow = flow ?? throw new ArgumentNullException(nameof(flow));

			_changesStore = changesStoreFactory.CreateApplicationDataChangesStore();
			_auditStore = auditStoreFactory.CreateApplicationDataAuditStore();
		}

		public async Task SetApplicationData(ApplicationDataEntity entity)
		{
			var auditContext = new AuditContext<ApplicationDataEntity>(OperationMode.OnDemand,
				OperationType.Update, _auditStore, new[] {entity});

			// The lambdas capture entity and are not invoked here. The change store is passed both
			// as the first argument and inside the registration delegate, so the flow and the
			// registration use the same instance.
			await _flow.ProcessCommand(_changesStore, () => _changesStore.RegisterUpdate(entity),
				() => _webCommands.SetApplicationData(entity),
				() => _localCommands.SetApplicationData(entity), auditContext);
		}

		private readonly IDataApplicationStorageCommands _localCommands;
		private readonly IDataApplicationStorageCommands _webCommands;
		private readonly IChangesStore<ApplicationDataEntity> _changesStore;
		private readonly IAuditStore<ApplicationDataEntity> _auditStore;
		private readonly IFlow _flow;
	}
}
