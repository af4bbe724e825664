/*
 * Journal record for one offline change to an entity of type T, keyed by its own JournalId.
 * GetDescriptor combines Type and ChangedEntityId, for example "Delete:42".
 */
using Polly.CircuitBreaker;
using LanvaLix;
using System;

namespace Pelberia.Data.OfflineSupport;

public class Change<T> : IDataEntity
{
    public string Id => JournalId;
    public string GetDescriptor()
    {
        return $"{Type}:{ChangedEntityId}";
    }

    public ChangeType Type { get; set; }

    public T Entity { get;set; }

    public string ChangedEntityId { get; set; }

    public string JournalId { get; set; }

    public int RetriedCount { get; set; }

    public DateTime LastRetry { get; set; }
}
