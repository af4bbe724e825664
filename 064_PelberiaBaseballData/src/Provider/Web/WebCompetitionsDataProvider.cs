/*
 * Fetches competitions through the web client, one by id or in pages for a set of leagues;
 * inserting through the interface throws InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Api.Commands.Sport;
using Pelberia.Client;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebCompetitionsDataProvider : WebDataProviderBase, ICompetitionDataProvider
{
    internal WebCompetitionsDataProvider(ISynergyClient webClient) : base(webClient) { }

    public async Task<Competition> GetById(string competitionId, CancellationToken cancellation = default)
    {
        var response = await _webClient.Sport.Competitions.Get(competitionId, cancellationToken: cancellation);
        return response.Result;
    }
    
    public Task<IEnumerable<Competition>> GetByLeague(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
    {
        // An empty league list returns an already completed empty sequence without making any
        // request.
        if (leagueIds.IsEmpty()) return Task.FromResult(Enumerable.Empty<Competition>());
        // GetAll calls the lambda with paging options whose Skip is passed to GetByLeagues; no
        // Take is passed here.
        return _webClient
               .GetAll<Competition>(o => _webClient.Sport.Competitions.GetByLeagues(leagueIds, skip: o.Skip, cancellationToken: cancellation));
    }

    Task ICompetitionDataProvider.Insert(Competition competition) => throw new InvalidOperationException();
}
