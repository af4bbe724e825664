/*
 * Puts local and web generic item commands behind one interface. Each method builds an OnDemand
 * audit context from its operation type and payload. It then hands the change store, a
 * registration callback, a web callback, a local callback, the context and its own name to the
 * shared IFlow. Nothing here calls the store or either backend directly; all of that happens only
 * inside the lambdas that ProcessCommand receives.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Composition;
using DynamicData.Kernel;

namespace Pelberia.Client.Data.Composition.OfflineSupport.Commands
{
    public class GenericItemsCommands : IDataGenericItemsCommands
    {
        private readonly IDataGenericItemsCommands _localCommands;
        private readonly IDataGenericItemsCommands _webCommands;
        /// <summary>
        /// Comes from the factory once per instance and is shared by all six commands, both as the
        /// first ProcessCommand argument and inside each registration lambda.
        /// </summary>
        private readonly IChangesStore<GenericItem> _genericItemChanges;
        private readonly IAuditStore<GenericItem> _auditStore;
        /// <summary>
        /// Decides nothing in this class. It only receives the callbacks that the commands build.
        /// </summary>
        private readonly IFlow _flow;

        public GenericItemsCommands(
            IDataGenericItemsCommands localCommands,
            IDataGenericItemsCommands webCommands,
            IChangesStoreFactory changesStoreFactory,
            IAuditStoreFactory auditStoreFactory,
            IFlow flow)
        {
            _localCommands = localCommands;
            _webCommands = webCommands;
            _genericItemChanges = changesStoreFactory.CreateGenericItemChangesStore();
            _auditStore = auditStoreFactory.CreateGenericItemAuditStore();
            _flow = flow;
        }

        public Task Create(GenericItem genericItem)
        {
            // The single item is the audit payload.
            var context = new AuditContext<GenericItem>(OperationMode.OnDemand, OperationType.Add, _auditStore, genericItem);
            // The task is returned unawaited, so errors from the flow reach the caller through
            // that task.
            return _flow.ProcessCommand(
                _genericItemChanges,
                () => _genericItemChanges.RegisterAdd(genericItem),
                () => _webCommands.Create(genericItem),
                () => _localCommands.Create(genericItem),
                context,
                nameof(Create)
            );
        }

        public Task Create(IEnumerable<GenericItem> genericItems)
        {
            // The collection is fixed as an array before capture, so later runs of the lambdas see
            // the same items and a lazy query is not re-evaluated.
            genericItems = genericItems.AsArray();
            var context = new AuditContext<GenericItem>(OperationMode.OnDemand, OperationType.Add, _auditStore, genericItems.AsArray());
            return _flow.ProcessCommand(
                _genericItemChanges,
                () => _genericItemChanges.RegisterAdd(genericItems),
                () => _webCommands.Create(genericItems),
                () => _localCommands.Create(genericItems),
                context,
                nameof(Create)
            );
        }

        public Task Delete(IEnumerable<string> genericItemIds)
        {
            // The ids are fixed as an array in the same way, and the audit context also receives
            // the ids rather than items.
            genericItemIds = genericItemIds.AsArray();
            var context = new AuditContext<GenericItem>(OperationMode.OnDemand, OperationType.Delete, _auditStore, genericItemIds.AsArray());
            return _flow.ProcessCommand(
                _genericItemChanges,
                () => _genericItemChanges.RegisterDelete(genericItemIds),
                () => _webCommands.Delete(genericItemIds),
                () => _localCommands.Delete(genericItemIds),
                context,
                nameof(Delete)
            );
        }

        public Task Delete(string genericItemId)
        {
            // The single-id overload passes the id as a string to the context and to both
            // backends.
            var context = new AuditContext<GenericItem>(OperationMode.OnDemand, OperationType.Delete, _auditStore, genericItemId);
            return _flow.ProcessCommand(
                _genericItemChanges,
                () => _genericItemChanges.RegisterDelete(genericItemId),
                () => _webCommands.Delete(genericItemId),
                () => _localCommands.Delete(genericItemId),
                context,
                nameof(Delete)
            );
        }

        public Task Update(GenericItem genericItem)
        {
            // All three callbacks capture the same item object, so later changes to it before they
            // run are visible to each.
            var context = new AuditContext<GenericItem>(OperationMode.OnDemand, OperationType.Update, _auditStore, genericItem);
            return _flow.ProcessCommand(
                _genericItemChanges,
                () => _genericItemChanges.RegisterUpdate(genericItem),
                () => _webCommands.Update(genericItem),
                () => _localCommands.Update(genericItem),
                context,
                nameof(Update)
            );
        }

        public Task Update(IEnumerable<GenericItem> genericItems)
        {
            // The array is made for the same reason as in the batch Create, and Update here maps
            // one to one onto the web and local Update calls.
            genericItems = genericItems.AsArray();
            var context = new AuditContext<GenericItem>(OperationMode.OnDemand, OperationType.Update, _auditStore, genericItems.AsArray());
            return _flow.ProcessCommand(
                _genericItemChanges,
                () => _genericItemChanges.RegisterUpdate(genericItems),
                () => _webCommands.Update(genericItems),
                () => _localCommands.Update(genericItems),
                context,
                nameof(Update)
            );
        }
    }
}
