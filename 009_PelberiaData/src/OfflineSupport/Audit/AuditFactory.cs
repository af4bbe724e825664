/*
 * Builds AuditLog<T> records stamped with UTC now, either from an entity (id via the IdSelector,
 * plus a descriptor) or from a bare id, which leaves EntityDescriptor null.
 */
using System;

namespace Pelberia.Data.OfflineSupport.Audit
{
	public class AuditFactory<T>
	{
		private readonly IdSelector _idSelector;

		public AuditFactory(IdSelector idSelector)
		{
			_idSelector = idSelector;
		}

		public AuditLog<T> Create(T entity, OperationMode mode, StorageType storage, OperationType operation,
			OperationResult result, TimeSpan? elapsed = null)
		{
			var id = _idSelector.GetIdFromEntity(entity);

			// Elapsed is rounded to whole milliseconds by Convert.ToInt32, which rounds halves to
			// even: 12.5 ms gives 12 and 13.5 ms gives 14, while a null elapsed gives 0.
			return new AuditLog<T>
			{
				EntityId = id,
				EntityDescriptor = DataEntityAuditLogDescriptor.GetDescriptor(entity),
				Mode = mode,
				Storage = storage,
				Operation = operation,
				Result = result,
				Date = DateTime.UtcNow,
				Elapsed = Convert.ToInt32(elapsed?.TotalMilliseconds ?? 0)
			};
		}

		public AuditLog<T> Create(string entityId, OperationMode mode, StorageType storage, OperationType operation,
			OperationResult result, TimeSpan? elapsed = null)
		{
			return new AuditLog<T>
			{
				EntityId = entityId,
				Mode = mode,
				Storage = storage,
				Operation = operation,
				Result = result,
				Date = DateTime.UtcNow,
				Elapsed = Convert.ToInt32(elapsed?.TotalMilliseconds ?? 0)
			};
		}
	}
}
