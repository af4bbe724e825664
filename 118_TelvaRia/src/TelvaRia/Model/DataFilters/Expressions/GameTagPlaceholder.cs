/*
 * Turns a generic tag placeholder into a copy for one game. FromTagPlaceholder copies the
 * settings, clones the expression tree so each game gets its own node tree, and sets GameId. Game
 * and Competition are left for the caller to fill in.
 */
using TelvaRia.Model.Games;

namespace TelvaRia.Model.DataFilters.Expressions;

public class GameTagPlaceholder : TagPlaceholder
{
    public int GameId { get; private set; }

    public Game Game { get; set; }

    public Competition Competition { get; set; }

    public static GameTagPlaceholder FromTagPlaceholder(TagPlaceholder source, int gameId)
    {
        return new GameTagPlaceholder
        {
            Name = source.Name,
            ReportExpression = source.ReportExpression.Clone(),
            Grouping = source.Grouping,
            GenerationStageType = source.GenerationStageType,
            ArbitraryOrderNumber = source.ArbitraryOrderNumber,
            GameId = gameId,
            WithAdditionalStats = source.WithAdditionalStats
        };
    }
}
