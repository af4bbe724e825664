/*
 * Gives web providers of one entity type shared insert and update handling. Insert first fills
 * missing ids locally, then runs the subclass insert; if that throws, it checks whether the server
 * already holds the entities and treats the failure as success if so. After a successful insert,
 * when no id filling was needed, entities are reread with GetById and the server copies are merged
 * into the local objects. Update falls back to inserting the entities the server does not return.
 */
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Pelberia.Helpers;

namespace Pelberia.Baseball.Data.Provider.Web
{
    internal abstract partial class WebDataProviderBase<T> : WebDataProviderBase where T : IApiEntity
    {
        protected readonly IdFactory _idFactory;

        /// <summary>
        /// Returns true only when every entity was already fully filled, including an empty
        /// collection; otherwise fills each entity and returns false. The sequence is enumerated
        /// twice, so it should be a materialized collection.
        /// </summary>
        protected bool FillMissingIds(IEnumerable<T> entities)
        {
            if (entities.All(e => e.IsFullyFilled())) return true;
            foreach (var e in entities)
            {
                FillMissingIds(e);
            }
            return false;
        }

        protected WebDataProviderBase(IPelberiaClient webClient, IdFactory idFactory) : base(webClient)
        {
            _idFactory = idFactory;
        }

        public abstract Task<IEnumerable<T>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default(CancellationToken));

        protected abstract Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<T> entities);

        public virtual Task Insert(IEnumerable<T> entities) => Insert(entities, () => InsertCore(entities));

        /// <summary>
        /// Decides whether a failed insert can be treated as done. With the flag set it relies on
        /// the unique-key lookup, which returns false unless a subclass overrides it; otherwise it
        /// requires GetById to return as many entities as were sent, e.g. 3 sent and 3 returned
        /// gives true. Any exception here is swallowed and yields false.
        /// </summary>
        protected async Task<bool> CheckAfterInsertFail(bool relyOnServerGeneratedIds, IEnumerable<T> entities)
        {
            try
            {
                if (relyOnServerGeneratedIds)
                {
                    if (await TryGetByUniqueKeyAfterInsertFail(entities))
                    {
                        return true;
                    }
                }
                else
                {
                    var serverEvents = await GetById(entities.Select(e => e.Id));
                    if (serverEvents.Count() == entities.Count())
                    {
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        protected async Task Insert(IEnumerable<T> entities, Func<Task<Response<IEnumerable<string>>>> insertCore, Func<bool> readAfterInsert = null)
        {
            // Ids are filled before the insert call so that the request carries them.
            var relyOnServerGeneratedIds = FillMissingIds(entities);
            Response<IEnumerable<string>> insertedIdsResponse;
            try
            {
                insertedIdsResponse = await insertCore();
            }
            catch
            {
                if (await CheckAfterInsertFail(relyOnServerGeneratedIds, entities))
                {
                    return;
                }
                // Rethrows the original insert exception, not one from the failure check.
                throw;
            }

            // A null readAfterInsert means the reread always happens when the flag is set.
            if (relyOnServerGeneratedIds && (readAfterInsert is null || readAfterInsert()))
            {
                await UpdateInsertedFromServer(entities);
            }
        }

        public Task Insert(T entity) => Insert(new[] { entity });

        protected async Task UpdateInsertedFromServer(IEnumerable<T> insertedEntities)
        {
            var serverEvents = await GetById(insertedEntities.Select(e => e.Id));
            // ToDictionary throws if the server returns the same id twice.
            var serverEventsDictionary = serverEvents.ToDictionary(e => e.Id);
            foreach (var entity in insertedEntities)
            {
                if (serverEventsDictionary.TryGetValue(entity.Id, out var serverEntity))
                {
                    // Entities the server did not return keep their locally filled values.
                    UpdateInsertedFromServer(entity, serverEntity);
                }
            }
        }

        protected abstract Task<Response> UpdateCore(IEnumerable<T> entities);

        protected virtual Task<bool> TryGetByUniqueKeyAfterInsertFail(IEnumerable<T> entities) => Task.FromResult(false);

        public virtual async Task Update(IEnumerable<T> entities)
        {
            try
            {
                await UpdateCore(entities);
            }
            catch
            {
                // Update errors are not rethrown; if the server returns every entity, the method
                // completes normally.
                var serverEvents = await GetById(entities.Select(e => e.Id));
                if (serverEvents.Count() < entities.Count())
                {
                    // Inserts only entities whose id matches none of the returned server entities.
                    await Insert(entities.Where(e => serverEvents.All(se => se.Id != e.Id)));
                }
            }
        }
    }
}
