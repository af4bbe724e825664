/*
 * Reads and writes sync timestamps on LocalStorageStatusEntity, each selected by a property
 * lambda. The read takes a plain Func and returns a nullable DateTime, while both writes take an
 * Expression of the same shape.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Pelberia.Data.Entities;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public interface ILastSyncStatusProvider
{
    Task<DateTime?> GetLastModifiedTime(Func<LocalStorageStatusEntity, DateTime> mapFunc);

    Task SetLastModifiedTime(Expression<Func<LocalStorageStatusEntity, DateTime>> mapFunc, DateTime lastModifiedTime);

    Task SetFirstModifiedTime(Expression<Func<LocalStorageStatusEntity, DateTime>> mapFunc, DateTime firstModifiedTime);
}
