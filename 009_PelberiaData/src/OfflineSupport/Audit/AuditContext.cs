/*
 * Carries one audited storage operation over either entities or ids, with its mode and operation,
 * and forwards it to an IAuditStore<T> once the outcome is known. Callers may derive per-storage
 * copies with UseFor before calling Log; GetDescriptor renders the same data as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelberia.Data.OfflineSupport.Audit
{
    public class AuditContext<T> : IAuditContext
    {
        private IAuditStore<T> _auditStore;

        private IEnumerable<T> _entities;
        private IEnumerable<string> _entityIds;

        public StorageType? Storage { get; set; }

        /// <summary>
        /// Operation doing based on current storage and request
        /// </summary>
        public OperationType Operation { get; set; }

        public OperationMode Mode { get; private set; }

        /// <summary>
        /// Shared by the public constructors, each of which fills exactly one of _entities or
        /// _entityIds.
        /// </summary>
        private AuditContext(OperationMode mode, OperationType operation, IAuditStore<T> auditStore)
        {
            Operation = operation;
            Mode = mode;
            _auditStore = auditStore;
        }

        public AuditContext(OperationMode mode, OperationType operation, IAuditStore<T> auditStore, params T[] entities)
            : this(mode, operation, auditStore)
        {
            _entities = entities;
        }

        public AuditContext(OperationMode mode, OperationType operation, StorageType storage, IAuditStore<T> auditStore,
            params T[] entities)
            : this(mode, operation, auditStore)
        {
            _entities = entities;
            Storage = storage;
        }
        public AuditContext(OperationMode mode, OperationType operation, IAuditStore<T> auditStore, params string[] entityIds)
            : this(mode, operation, auditStore)
        {
            _entityIds = entityIds;
        }

        public AuditContext(OperationMode mode, OperationType operation, StorageType storage, IAuditStore<T> auditStore,
            params string[] entityIds)
            : this(mode, operation, auditStore)
        {
            _entityIds = entityIds;
            Storage = storage;
        }

        /// <summary>
        /// Uses the storageType argument, not the Storage property; nothing is logged when the
        /// store is null or the filled list is empty, as with a context built with no params
        /// values.
        /// </summary>
        public void Log(StorageType storageType, OperationResult logResult, TimeSpan? elapsed = null)
        {
            if (_entities != null && _entities.Any() && _auditStore != null)
            {
                _auditStore.Log(_entities, Mode, storageType, Operation, logResult, elapsed);
            }

            if (_entityIds != null && _entityIds.Any() && _auditStore != null)
            {
                _auditStore.Log(_entityIds, Mode, storageType, Operation, logResult, elapsed);
            }
        }

        public string GetDescriptor()
        {
            var sb = new StringBuilder();

            if (_auditStore != null)
            {
                var sType = _auditStore.GetType();
                if (sType.IsGenericType)
                {
                    // For a store whose runtime type is generic, prefixes the name of its first
                    // type argument, for example "ClipsOrderEntity: " for a store typed over that
                    // entity; a non-generic store type adds no prefix.
                    sb.Append(sType.GenericTypeArguments.FirstOrDefault()?.Name + ": ");
                }
            }
            if (_entities != null && _entities.Any())
            {
                // T is unconstrained, so this call resolves to the object extension in
                // DataEntityAuditLogDescriptor.
                sb.Append(string.Join(", ", _entities.Select(ent => ent.GetDescriptor())));
            }

            if (_entityIds != null && _entityIds.Any())
            {
                sb.Append(string.Join(", ", _entityIds));
            }

            return sb.ToString();
        }

		public IAuditContext UseFor(StorageType storage, OperationType? operation = null)
		{
            // Shallow copy: the clone shares the store and the entity or id array with this
            // context, while its own Storage and Operation can differ without touching the
            // original.
            var result = this.MemberwiseClone() as IAuditContext;
			result.Storage = storage;
			result.Operation = operation ?? this.Operation;

			return result;
		}
    }
}
