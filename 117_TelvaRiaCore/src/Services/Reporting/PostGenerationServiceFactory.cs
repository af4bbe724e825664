/*
 * Creates a PostGenerationService for one team. It loads that team's players, drops players with a
 * repeated Iid so ToDictionary gets unique keys, and passes the lookup to the new service along
 * with its data provider and state provider.
 */
using TelvaRia.Core.StateProviders;
using TelvaRia.Model;
using TelvaRia.Model.Services;
using System.Linq;

namespace TelvaRia.Core.Services.Reporting;

public class PostGenerationServiceFactory : IPostGenerationServiceFactory
{
    private readonly IDataProvider _dataProvider;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;

    public PostGenerationServiceFactory(IDataProvider dataProvider, ITagReportsStateProvider tagReportsStateProvider)
    {
        _dataProvider = dataProvider;
        _tagReportsStateProvider = tagReportsStateProvider;
    }

    public async Task<IPostGenerationService> GetService(EntityId teamId, CancellationToken token)
    {
        Dictionary<uint, Model.Games.Player> playersLookup = (await _dataProvider.GetPlayers(teamId, token))
            .Distinct((p1, p2) => p1.Id.Iid == p2.Id.Iid, p => p.Id.Iid.GetHashCode())
            .ToDictionary(player => player.Id.Iid, player => player);
        // Each call loads the players again and returns a new service.
        return new PostGenerationService(_dataProvider, playersLookup, _tagReportsStateProvider);
    }
}
