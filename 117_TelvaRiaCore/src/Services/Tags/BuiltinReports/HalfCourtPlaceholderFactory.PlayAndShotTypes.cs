using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.ShotTypes;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

/// <summary>
/// The sections of the Half Court Summary that are built from the play, shot type and distance
/// keywords rather than from the half-court facets.
/// </summary>
public partial class HalfCourtPlaceholderFactory
{
    public TagPlaceholder CreateRunner()
    {
        var filter = new QueryStringFilterBuilder("and").WithEqual("shot", FiltrationShotType.FloaterRunner).Build();

        return _placeholderFactory.GetTagPlaceholder(CustomReportConstants.ReportsHalfCourtSummary.Runner, filter);
    }

    public TagPlaceholder CreateAroundBasket()
    {
        var filter = new QueryStringFilterBuilder("and").WithEqual("play", FiltrationPlayType.ToBasket).Build();

        return _placeholderFactory.GetTagPlaceholder(CustomReportConstants.ReportsHalfCourtSummary.AroundBasket, filter);
    }

    public TagPlaceholder CreatePostUps()
    {
        var filter = new QueryStringFilterBuilder("and").WithEqual("play", FiltrationPlayType.PostUp).Build();

        return _placeholderFactory.GetTagPlaceholder(CustomReportConstants.ReportsHalfCourtSummary.PostUps, filter);
    }

    public TagPlaceholder CreateEarlyJumpShots()
    {
        var filter = new QueryStringFilterBuilder("and").WithEqual("shot", FiltrationShotType.EarlyJumper).Build();

        return _placeholderFactory.GetTagPlaceholder(CustomReportConstants.ReportsHalfCourtSummary.AllEarlyJumpShots, filter);
    }

    /// <summary>
    /// Jump shots from one distance band; like the off-dribble section, blocked shots and shots
    /// fouled during the attempt are not counted.
    /// </summary>
    private IFilter GetJumpShotFilter(FiltrationShotDistance distance)
    {
        return new QueryStringFilterBuilder("and")
               .WithNotIn("result", FiltrationShotResult.BlockedShot, FiltrationShotResult.Foul)
               .WithEqual("play", FiltrationPlayType.JumpShot)
               .WithEqual("distance", distance)
               .Build();
    }
}
