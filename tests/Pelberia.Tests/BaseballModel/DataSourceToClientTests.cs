using LanvaLix;
using Pelberia.Baseball.Model;

namespace Pelberia.Tests.BaseballModel;

// The reports ask the server for a source: game data is the Baseball source, practice data the Local one.
public class DataSourceToClientTests
{
    [Fact]
    public void GameAndPracticeSourcesMapToTheSourcesTheReportEndpointsTake()
    {
        Assert.Equal(Source.Baseball, DataSourceType.Games.ToSynergyClient());
        Assert.Equal(Source.Baseball, DataSourceType.Pelberia.ToSynergyClient());
        Assert.Equal(Source.Local, DataSourceType.Practice.ToSynergyClient());
        Assert.Equal(Source.Bullpen, DataSourceType.Bullpen.ToSynergyClient());
        Assert.Equal(Source.Toolkit, DataSourceType.Toolkit.ToSynergyClient());
        Assert.Equal(Source.VChat, DataSourceType.Gapstat.ToSynergyClient());
        // Shared data, offered by the multi-practice filter too, is read where practice-only reports are.
        Assert.Equal(Source.Local, DataSourceType.Shared.ToSynergyClient());
        Assert.ThrowsAny<Exception>(() => DataSourceType.Unknown.ToSynergyClient());
    }

    // The player editor's search asks for the multi-game charts' and the data panel's default sources by the games' own events.
    [Fact]
    public void ServerSourceSearchesTheGamesOwnEvents()
    {
        Assert.Equal(global::LanvaLix.Baseball.Consolidated.Source.Datasource.Pelberia, DataSourceType.Server.ToSynergyClientConsolidated());
        Assert.Equal(global::LanvaLix.Baseball.Consolidated.Source.Datasource.Pelberia, DataSourceType.MultiGame.ToSynergyClientConsolidated());
    }
}
