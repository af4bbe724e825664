using Pelberia.Baseball.Data.Contracts.Export;
using Pelberia.Baseball.Data.DataExport.PlayerStats;

namespace Pelberia.Tests.Baseball;

public class PlayerStatsExportTests
{
    // The multi-game stats export writes a pitch type's percentages as whole numbers, as the stats
    // table shows them (3.46 % was written as 4 and 2.5 % as 2), and its average speed with one
    // decimal.
    [Fact]
    public void PercentagesAreWrittenAsTheNearestWholeNumber()
    {
        var stats = new BatballPlayerStatsEntity
        {
            PitchTypeStats = [new PitchTypeStat { Type = ExportPitchType.Overall, Pct = 3.46, BallPct = 2.5, SpeedAvg = 84.27 }],
        };

        Assert.Equal("3", stats.OverallPct);
        Assert.Equal("3", stats.OverallBallPct);
        Assert.Equal(84.3.ToString("F1"), stats.OverallAvg);
    }
}
