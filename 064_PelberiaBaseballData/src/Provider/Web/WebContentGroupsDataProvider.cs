/*
 * Stores content groups through the web client's asset endpoints. Lookups by id are paged through
 * GetAll. Lookups by game or practice session, and inserts and updates, send one request per item
 * at the same time and gather the results after Task.WhenAll. Insert and Update first strip
 * temporary events from each group and then defer to the base class; the per-item web calls live
 * in the InsertCore and UpdateCore overrides. Deletes by game or session look up the matching
 * groups first and then delete their ids.
 */
using Humanizer;

using Pelberia.Api.Commands.Assets;
using Pelberia.Baseball.Model;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Assets;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebContentGroupsDataProvider : WebDataProviderBase<ContentGroup>, IContentGroupDataProvider
{
    internal WebContentGroupsDataProvider(ISynergyClient webClient, IdFactory idFactory) : base(webClient, idFactory) { }

    /// <summary>
    /// The web provider has no local counterpart, so reading Local through the interface throws.
    /// </summary>
    IContentGroupDataProvider IContentGroupDataProvider.Local => throw new InvalidOperationException();
    
    public override Task<IEnumerable<ContentGroup>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        if (ids.IsEmpty()) return Task.FromResult(Enumerable.Empty<ContentGroup>());
        return _webClient.GetAll<ContentGroup>(o => _webClient.Asset.ContentGroups.Get(ids, skip: o.Skip, take: o.Take, cancellationToken: cancellation), cancellation: cancellation);
    }
    
    public async Task<IEnumerable<ContentGroup>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
    {
        if (gameIds.IsEmpty()) return Enumerable.Empty<ContentGroup>();

        // One GetByGame request per game id runs concurrently; awaiting WhenAll rethrows if any
        // request fails, and reading task.Result afterwards no longer blocks. Results are
        // flattened in the order of gameIds.
        var tasks = gameIds.Select(gameId => _webClient.Asset.ContentGroups.GetByGame(gameId, cancellationToken: cancellation)).ToArray();
        await Task.WhenAll(tasks);
        return tasks.SelectMany(task => task.Result.Result);
    }

    public async Task<IEnumerable<ContentGroup>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
    {
        if (sessionIds.IsEmpty()) return Enumerable.Empty<ContentGroup>();

        var tasks = sessionIds.Select(sessionId => _webClient.Asset.ContentGroups.GetByPracticeSessionId(sessionId, cancellationToken: cancellation)).ToArray();
        await Task.WhenAll(tasks);
        return tasks.SelectMany(task => task.Result.Result);
    }
    
    public override Task Insert(IEnumerable<ContentGroup> groups)
    {
        RemoveTemporaryEventsBeforePersist(groups);

        return base.Insert(groups);
    }

    public override Task Update(IEnumerable<ContentGroup> groups)
    {
        RemoveTemporaryEventsBeforePersist(groups);

        return base.Update(groups);
    }

    private void RemoveTemporaryEventsBeforePersist(IEnumerable<ContentGroup> groups)
    {
        foreach (var g in groups)
        {
            // Groups without temporary events are left untouched and produce no warning.
            if (!g.HasTemporaryEvents()) continue;
            this.LogWarning("SynergyData", $"Content group {g.Id} contains temporary events, removing them before save.");
            g.RemoveTemporaryEventsBeforePersist();
        }
    }

    protected override async Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<ContentGroup> groups)
    {
        var tasks = groups.Select(group => _webClient.Asset.ContentGroups.Create(group)).ToArray();
        await Task.WhenAll(tasks);
        // Ids come back in the same order as the input groups, so three groups give a three-id
        // list; the errors from every response are concatenated into one Errors collection.
        return new Response<IEnumerable<string>>() { Result = tasks.Select(task=>task.Result.Result).ToList(), Errors = [.. tasks.SelectMany(task => task.Result.Errors)] };
    }

    protected override async Task<Response> UpdateCore(IEnumerable<ContentGroup> groups)
    {
        var tasks = groups.Select(group=>_webClient.Asset.ContentGroups.Update(group)).ToArray();
        await Task.WhenAll(tasks);
        // The per-group responses are combined into one Response by Merge.
        return tasks.Select(t => t.Result).Merge();
    }

    public Task DeleteById(IEnumerable<string> groupIds)
    {
        if (groupIds.IsEmpty()) return Task.CompletedTask;
        return _webClient.Asset.ContentGroups.Delete(groupIds);
    }

    public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
    {
        // Finds the groups for the games first, then deletes them by id; if none are found, the
        // empty check in DeleteById skips the web call.
        var cgs = await GetByGame(gameIds);
        await DeleteById(cgs.Select(cg => cg.Id));
    }

    public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
    {
        var cgs = await GetBySession(sessionIds);
        await DeleteById(cgs.Select(cg => cg.Id));
    }
    
    /// <summary>
    /// Parent keys are ignored: {(g1, X): [a, b], (s1, Y): [c]} deletes a, b and c in one
    /// DeleteById call.
    /// </summary>
    Task IContentGroupDataProvider.Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> contentGroupsByParent) => DeleteById(contentGroupsByParent.SelectMany(x=>x.Value));
    public Task Undelete(IEnumerable<string> groupIds)
    {
        if (groupIds.IsEmpty()) return Task.CompletedTask;
        return _webClient.Asset.ContentGroups.Restore(groupIds);
    }
}
