/*
 * Converts basketball shot locations between stored court coordinates and chart-relative values.
 * Stored X runs from -250 to 250 and Y from -50 to 420, and both axes are flipped, so GetShotPoint
 * and SetShotPosition are exact inverses of each other. GetCourtType prefers the court stored on
 * the content and otherwise resolves it from the game's conference, league and season.
 */
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Sport;
using System.Linq;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;

public class BasketballShotChartAdapter : IShotChartAdapter
{
    /// <summary>
    /// Bounds of the stored coordinate space. Nothing is clamped, so a location outside them maps
    /// to a relative value below 0 or above 1.
    /// </summary>
    private const float MinX = -250;
    private const float MaxX = 250;
    private const float MinY = -50;
    private const float MaxY = 420;

    public ShotPoint? GetShotPoint(IShotChartContent content)
    {
        var point = content.GetShotLocation();
        if (point != null)
        {
            // X = -250 gives 1, X = 0 gives 0.5 and X = 250 gives 0; Y = 420 gives 0 and Y = -50
            // gives 1.
            var relativeTaggingPointX = 1 - ((point.X - MinX) / (MaxX - MinX));
            var relativeTaggingPointY = 1 - ((point.Y - MinY) / (MaxY - MinY));

            var pointType = ShotPointType.Default;

            if (content.Tags.Any(t => t.NodeId is "5e456a24cdfb44a81c4b2c3f" or "5e456a24cdfb44a81c4b2c42"))
                pointType = ShotPointType.Hit;
            // Checked after Hit, so content carrying tags from both lists ends up as Miss.
            if (content.Tags.Any(t => t.NodeId is "5e456a24cdfb44a81c4b2c3e" or "5e456a24cdfb44a81c4b2c41"))
                pointType = ShotPointType.Miss;

            // Content that is neither hit nor miss is hidden when it carries sport event tags;
            // without any it is shown as a Default point.
            if (pointType == ShotPointType.Default &&
                content.Tags.GetSportEventTags()
                    .Any())
                return null;

            var relativeTaggingPoint = new ShotLocation(relativeTaggingPointX, relativeTaggingPointY);
            return new ShotPoint(content.TransientId, relativeTaggingPoint, pointType);
        }

        return null;
    }

    public ShotChartCourt? GetCourtType(IShotChartContent content)
    {
        var courtType = content.GetCourtType();
        if (courtType != null) {
            return courtType;
        }

        var game = content.GetGame();

        if (game == null)
        {
            return null;
        }

        // The home team's conference is used, and the away team's only when the home team or its
        // conference is null.
        var conference = game.HomeTeam?.Conference ?? game.AwayTeam?.Conference;
        var league = game.League;
        var season = game.Season;
        if (conference == null || league == null || season == null)
        {
            return null;
        }

        return CourtTypeResolver.ResolveCourtType(conference.Id, conference.Name, league.Id, season.Iid);
    }

    public void SetShotPosition(IShotChartContent content, ShotLocation? point, ShotChartCourt? court)
    {
        if (point == null)
        {
            content.ClearShotLocation();
            return;
        }

        // Inverse of the mapping in GetShotPoint: relative X 0.5 gives 0, and relative Y 0 gives
        // 420.
        var inverseX = (1 - point.X) * (MaxX - MinX) + MinX;
        var inverseY = (1 - point.Y) * (MaxY - MinY) + MinY;
        content.SetShotLocation(new ShotLocation(inverseX, inverseY), court);
    }
}
