using System;

namespace Pelberia.Data
{
    /// <summary>
    /// Thrown when a playlist still has offline changes that were not uploaded; carries the pending
    /// areas the validator listed (e.g. "edit;tags;").
    /// </summary>
    public class OfflineChangesNotSyncedException : Exception
    {
        public string UnsyncedContent { get; }

        public OfflineChangesNotSyncedException(string unsyncedContent)
            : base($"The playlist has offline changes that are not synchronized yet ({unsyncedContent}).")
        {
            UnsyncedContent = unsyncedContent;
            Data[nameof(UnsyncedContent)] = unsyncedContent;
        }
    }
}
