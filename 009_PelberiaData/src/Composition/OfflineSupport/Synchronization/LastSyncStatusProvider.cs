/*
 * Reads and writes sync timestamps kept on a single LocalStorageStatusEntity stored under FixedId,
 * with the caller choosing which DateTime property through a selector. Reads treat
 * DateTime.MinValue as unset and return null, return MaxValue as is, and convert every other value
 * to UTC. Writes go through SetModifiedTime, which keeps either the later value
 * (SetLastModifiedTime) or the earlier one (SetFirstModifiedTime). The MinValue and MaxValue
 * sentinels bypass that comparison and are always written.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Pelberia.Data.Entities;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization
{
    public class LastSyncStatusProvider : ILastSyncStatusProvider
    {
        private readonly IPermanentStore<LocalStorageStatusEntity> _localStorageStatusStore;
        public LastSyncStatusProvider(ILocalDatabaseFactory localDatabaseFactory)
        {
            PermanentStoreFactory permanentStoreFactory = new(localDatabaseFactory);

            _localStorageStatusStore = permanentStoreFactory.CreateLocalStorageStatusStore();
        }

        public async Task<DateTime?> GetLastModifiedTime(Func<LocalStorageStatusEntity, DateTime> mapFunc)
        {
            LocalStorageStatusEntity lastSyncStatusEntity = await _localStorageStatusStore.Get(LocalStorageStatusEntity.FixedId);
            // With no status record saved yet, every timestamp reads as unset.
            if (lastSyncStatusEntity is null)
            {
                return null;
            }

            DateTime localDate = mapFunc(lastSyncStatusEntity);
            if (localDate == DateTime.MinValue)
            {
                return null;
            }
            if (localDate == DateTime.MaxValue)
            {
                return DateTime.MaxValue;
            }

            return ConvertToUtc(localDate);
        }

        public Task SetLastModifiedTime(Expression<Func<LocalStorageStatusEntity, DateTime>> mapFunc, DateTime lastModifiedTime) =>
            SetModifiedTime(mapFunc, lastModifiedTime, setLatest: true);

        public Task SetFirstModifiedTime(Expression<Func<LocalStorageStatusEntity, DateTime>> mapFunc, DateTime firstModifiedTime) =>
            SetModifiedTime(mapFunc, firstModifiedTime, setLatest: false);

        private async Task SetModifiedTime(Expression<Func<LocalStorageStatusEntity, DateTime>> mapFunc,
            DateTime modifiedTime, bool setLatest)
        {
            // The first write creates the record, because a missing entity is replaced by a fresh
            // one before the property is set.
            LocalStorageStatusEntity localStorageStatusEntity = await _localStorageStatusStore.Get(LocalStorageStatusEntity.FixedId)
                ?? new LocalStorageStatusEntity();

            // The same expression serves twice: compiled here to read the current value, and
            // inspected below to find the property to write.
            DateTime currentValue = mapFunc.Compile()(localStorageStatusEntity);
            DateTime newValueUtc = modifiedTime == DateTime.MaxValue || modifiedTime == DateTime.MinValue
                ? modifiedTime
                : ConvertToUtc(modifiedTime);

            // The keep-later or keep-earlier rule applies only when both values are real times.
            // For example, with setLatest, a current value of 10:00 UTC and a new value of 09:00
            // UTC, the method returns without writing, while a new value of 11:00 UTC or an equal
            // one is written.
            if (newValueUtc != DateTime.MaxValue &&
                newValueUtc != DateTime.MinValue &&
                currentValue != DateTime.MinValue &&
                currentValue != DateTime.MaxValue)
            {
                DateTime currentValueUtc = ConvertToUtc(currentValue);
                if (setLatest && newValueUtc < currentValueUtc)
                {
                    return;
                }

                if (!setLatest && newValueUtc > currentValueUtc)
                {
                    return;
                }
            }

            // Only a direct property access such as e => e.SomeTime is accepted. The check runs
            // after the comparison, so a rejected write returns early without throwing.
            if (mapFunc.Body is not MemberExpression memberExp
                || memberExp.Member is not PropertyInfo propInfo)
            {
                throw new ArgumentException($"mapFunc must select a writable DateTime property", nameof(mapFunc));
            }

            propInfo.SetValue(localStorageStatusEntity, newValueUtc);
            _localStorageStatusStore.Refresh(localStorageStatusEntity);
        }

        /// <summary>
        /// A value of Utc kind is returned unchanged. TimeZoneInfo.ConvertTime treats both Local
        /// and Unspecified kinds as local time when converting.
        /// </summary>
        internal static DateTime ConvertToUtc(DateTime date) =>
            date.Kind == DateTimeKind.Utc
                ? date
                : TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Utc);
    }
}
