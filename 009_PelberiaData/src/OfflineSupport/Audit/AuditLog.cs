/*
 * Flat audit row filled by AuditFactory: the entity id, an optional descriptor, storage,
 * operation, mode, result, a UTC timestamp and elapsed whole milliseconds.
 */
using System;

namespace Pelberia.Data.OfflineSupport.Audit
{
    public class AuditLog<T>
    {
        public int Id { get; set; }

        public string EntityId { get; set; }

        public string EntityDescriptor { get; set; }

        public StorageType Storage { get; set; }

        public OperationType Operation { get; set; }

        public OperationMode Mode { get; set; }

        public OperationResult Result { get; set; }

        public DateTime Date { get; set; }

        public int Elapsed { get; set; }
    }
}
