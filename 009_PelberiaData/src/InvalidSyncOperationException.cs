/*
 * An exception that carries a message and the ChangeType of the sync operation involved.
 */
using Pelberia.Data.OfflineSupport;
using System;

namespace Pelberia.Data
{
    public class InvalidSyncOperationException: Exception
    {
        public ChangeType Operation { get; }

        public InvalidSyncOperationException(string message, ChangeType operation): base(message)
        {
            Operation = operation;
        }
    }
}
