/*
 * Composes textual query expressions for reports. Each tag placeholder becomes "( tag ) and (
 * filters )" through a FilteringContext that carries the tag authors, the current user's team, the
 * grouping and the additional-stats flag. The video-player methods then append a group clause
 * taken from a report row. GetExpressionsWithPlayTypeWithGrouping instead passes the base
 * expression to ExpressionsBatchBuilder, with groupings chosen by the tag's grouping. Game
 * statistics queries are written directly as text for a season, league, optional competition and
 * team.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Possession;
using TelvaRia.Model.DataFilters.TagAuthors;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Reporting;

public class ReportExpressionsFactory : IReportExpressionsFactory
{
    private readonly IExpressionBuilderFactory _expressionBuilderFactory;
    private readonly IAuthenticationService _authenticationService;

    public ReportExpressionsFactory(IExpressionBuilderFactory expressionBuilderFactory, IAuthenticationService authenticationService)
    {
        _expressionBuilderFactory = expressionBuilderFactory;
        _authenticationService = authenticationService;
    }

    /// <summary>
    /// A TeamFilter is required, because its Defensive flag steers the player and play-type
    /// groupings. GameOpponent and Lineup tags get fixed grouping sets with no root expression.
    /// Every other grouping gets a root expression plus the tag's own grouping.
    /// </summary>
    public IReadOnlyCollection<ReportExpressionDescriptor> GetExpressionsWithPlayTypeWithGrouping(IReadOnlyCollection<IDataFilter> combinedFilters, TagPlaceholder tag, string additionalGrouping = null)
    {
        var teamFilter = combinedFilters.OfType<TeamFilter>().FirstOrDefault();

        if (teamFilter == null)
        {
            throw new InvalidOperationException("TeamFilter not provided");
        }

        var expression = GetReportExpression(combinedFilters, tag, false);
        // The additional-stats variant is built only when the tag asks for it, and stays null
        // otherwise.
        var expressionWithAdditionalStats = tag.WithAdditionalStats ? GetReportExpression(combinedFilters, tag, true) : null;

        if (tag.Grouping == ExpressionGrouping.GameOpponent)
        {
            return new ExpressionsBatchBuilder(expression, expressionWithAdditionalStats, additionalGrouping)
                .AddPlayersGroupingExpression(teamFilter.Defensive, new[] { ExpressionGrouping.GameOpponent, ExpressionGrouping.OpponentDefOff })
                .AddPlayersGroupingExpression(teamFilter.Defensive,
                    new[] { ExpressionGrouping.GameOpponent, ExpressionGrouping.OpponentDefOff, ExpressionGrouping.Player })
                .AddExpressionsForPlayTypesWithGrouping(teamFilter.Defensive, 4, ExpressionGrouping.Player,
                    new[] { ExpressionGrouping.GameOpponent, ExpressionGrouping.OpponentDefOff })
                .Build();
        }

        if (tag.Grouping == ExpressionGrouping.Lineup)
        {
            return new ExpressionsBatchBuilder(expression, expressionWithAdditionalStats, additionalGrouping)
                .AddPlayersGroupingExpression(teamFilter.Defensive, new[] { ExpressionGrouping.Lineup })
                .AddPlayersGroupingExpression(teamFilter.Defensive, new[] { ExpressionGrouping.Lineup, ExpressionGrouping.Player })
                .AddExpressionsForPlayTypesWithGrouping(teamFilter.Defensive, 4, ExpressionGrouping.Player, new[] { ExpressionGrouping.Lineup })
                .Build();
        }

        // Team details are requested when an additional-stats expression exists or when the tag is
        // generated before possession selection.
        bool teamDetailsRequested = !string.IsNullOrEmpty(expressionWithAdditionalStats) ||
            tag.GenerationStageType == ReportGenerationStageType.BeforePossessionSelection;

        return new ExpressionsBatchBuilder(expression, expressionWithAdditionalStats, teamDetailsRequested, additionalGrouping)
            .AddRootExpression()
            .AddPlayersGroupingExpression(teamFilter.Defensive, new[] { tag.Grouping })
            .AddExpressionsForPlayTypesWithGrouping(teamFilter.Defensive, 4, tag.Grouping)
            .Build();
        }

    /// <summary>
    /// Only filters marked IsServerFilter are used, unless takeAllFilters is set, in which case
    /// every filter is used.
    /// </summary>
    public string BuildOverallExpression(IReadOnlyCollection<IDataFilter> dataFilters, IFilteringContext context, bool takeAllFilters = false)
    {
        return dataFilters
            .Where(filter => takeAllFilters || filter.IsServerFilter)
            .GetStringExpression(context);
    }

    public string BuildTagExpression(ReportExpression reportExpression, IFilteringContext context)
    {
        return _expressionBuilderFactory.GetInfixExpressionBuilder(context).Build(reportExpression);
    }

    /// <summary>
    /// The four game-stats methods differ only in the extra grouping column appended after "game,
    /// team". All of them restrict the query to possession events and leave the descriptor's second
    /// argument null.
    /// </summary>
    public ReportExpressionDescriptor GetExpressionForGameStats(EntityId league, EntityId season, EntityId competition, EntityId team)
    {
        var expression = GetExpressionForGameStatsBase(league, season, competition, team, true);
        return new ReportExpressionDescriptor(expression, null);
    }

    public ReportExpressionDescriptor GetExpressionForGameStatsByPlayTypes(EntityId league, EntityId season, EntityId competition, EntityId team)
    {
        var expression = GetExpressionForGameStatsBase(league, season, competition, team, true, "plays.0");
        return new ReportExpressionDescriptor(expression, null);
    }

    public ReportExpressionDescriptor GetExpressionForGameStatsByShotTypes(EntityId league, EntityId season, EntityId competition, EntityId team)
    {
        var expression = GetExpressionForGameStatsBase(league, season, competition, team, true, "shot");
        return new ReportExpressionDescriptor(expression, null);
    }

    public ReportExpressionDescriptor GetExpressionForGameStatsByShotDistances(EntityId league, EntityId season, EntityId competition, EntityId team)
    {
        var expression = GetExpressionForGameStatsBase(league, season, competition, team, true, "jumperdistance");
        return new ReportExpressionDescriptor(expression, null);
    }


    private string GetExpressionForGameStatsBase(EntityId league, EntityId season, EntityId competition, EntityId team, bool possessionEventsOnly, string additionalGrouping = null)
    {
        var expression = new StringBuilder();
        expression.Append(GetTeamQueryLine(season.Iid, league.Iid, team.Iid, possessionEventsOnly));
        expression.Append(" group game, team");
        if (!string.IsNullOrEmpty(additionalGrouping))
        {
            expression.Append($", {additionalGrouping}");
        }

        var competitionFilterLine = GetCompetitionFilter(competition, league);

        // StringBuilder.Replace substitutes every occurrence of the placeholder in place and
        // returns the same builder.
        expression = expression.Replace("@competition", competitionFilterLine);

        return expression.ToString();
    }

    private string GetTeamQueryLine(uint seasonId, uint leagueId, uint teamId, bool possessionEventsOnly)
    {
        var expression = new StringBuilder();
        // The team matches on either side of a play. The @competition token is filled in later by
        // the caller.
        expression.Append($"season eq {seasonId} and league eq {leagueId} @competition and (offensiveteam eq {teamId} or defensiveteam eq {teamId})");

        if (possessionEventsOnly)
        {
            expression.Append(" and play eq 1");
        }

        // The whole condition is wrapped in parentheses so that an appended group clause follows a
        // closed condition.
        return $"({expression})";
    }

    public IFilteringContext GetFilteringContext(IReadOnlyCollection<IDataFilter> combinedFilters, ExpressionGrouping grouping, bool withAdditionalStats)
    {
        uint[] taggedBy = null;
        var tagAuthors = combinedFilters.OfType<TagAuthorsFilter>().FirstOrDefault();
        if (tagAuthors != null)
        {
            // taggedBy stays null when no TagAuthorsFilter is present. Otherwise it holds the Iid
            // of each selected user.
            taggedBy = tagAuthors.Selected.Select(user => user.Id.Iid).ToArray();
        }

        return new FilteringContext(taggedBy, (uint)_authenticationService.CurrentUser.TeamId, grouping, withAdditionalStats);
    }

    public string GetExpressionForVideoPlayer(ICompositeFilter compositeFilter, IReportRow reportRow, bool withAdditionalStats)
    {
        // Unlike GetReportDetails, no row-specific filter is added here. The row only shapes the
        // grouping clause.
        var combinedFilters = compositeFilter.GetActiveAndCurrentlyAvailableFilters();

        var expression = GetReportExpression(combinedFilters, reportRow.Expression, withAdditionalStats);

        return AppendGrouping(expression, compositeFilter.GetChildFilter<TeamFilter>(), reportRow, withAdditionalStats);
    }

    public string GetExpressionForVideoPlayer(ICompositeFilter compositeFilter, IReportRow reportRow, TagPlaceholder sourceTag, bool withAdditionalStats)
    {
        return GetExpressionForVideoPlayer(compositeFilter, reportRow, [sourceTag], withAdditionalStats);
    }

    public string GetExpressionForVideoPlayer(ICompositeFilter compositeFilter, IReportRow reportRow, TagPlaceholder[] sourceTags, bool withAdditionalStats)
    {
        var combinedFilters = compositeFilter.GetActiveAndCurrentlyAvailableFilters();

        var expressions = sourceTags.Select(sourceTag => GetReportExpression(combinedFilters, sourceTag, withAdditionalStats)).ToArray();
        // A single expression is used unwrapped. Several expressions are each parenthesized and
        // joined with " or ", so two tags give "(e1) or (e2)". An empty array gives an empty
        // string.
        var playerFilterExpressions = expressions.Length == 1 ? expressions.First() : string.Join(" or ", expressions.Select(expr => "(" + expr + ")"));

        var expression = playerFilterExpressions;

        return AppendGrouping(expression, compositeFilter.GetChildFilter<TeamFilter>(), reportRow, withAdditionalStats);
    }

    /// <summary>
    /// Stage pruning runs before the overall filter expression is built. That expression includes
    /// all remaining filters, not only server filters.
    /// </summary>
    private string GetReportExpression(IReadOnlyCollection<IDataFilter> combinedFilters, TagPlaceholder tag, bool withAdditionalStats)
    {
        var filteringContext = GetFilteringContext(combinedFilters, tag.Grouping, withAdditionalStats);
        var filteredDataFilters = ApplyStageToFilters(combinedFilters, tag.GenerationStageType);

        var tagExpression = BuildTagExpression(tag.ReportExpression, filteringContext);
        var overallExpression = BuildOverallExpression(filteredDataFilters, filteringContext, takeAllFilters: true);

        return $"( {tagExpression} ) and ( {overallExpression} )";
    }

    /// <summary>
    /// Before possession selection, PossessionFilter instances are dropped by exact type match, so
    /// subclasses are kept. Any stage other than the two handled here throws.
    /// </summary>
    private IReadOnlyCollection<IDataFilter> ApplyStageToFilters(IReadOnlyCollection<IDataFilter> combinedFilters, ReportGenerationStageType generationStageType)
    {
        switch (generationStageType)
        {
            case ReportGenerationStageType.AfterPossessionSelection:
                return combinedFilters;
            case ReportGenerationStageType.BeforePossessionSelection:
                return combinedFilters.Where(p => p.GetType() != typeof(PossessionFilter)).ToArray();
            default:
                throw new InvalidOperationException("Unsupported stage");
        }
    }

    /// <summary>
    /// The result is an empty string when the competition is EntityId.Empty or when the league
    /// yields no condition. Otherwise an "and " prefix lets the condition follow the league clause
    /// directly.
    /// </summary>
    private string GetCompetitionFilter(EntityId competition, EntityId league)
    {
        if (competition == EntityId.Empty)
        {
            return string.Empty;
        }

        var condition = league.GetCompetitionCondition(competition);
        if (string.IsNullOrEmpty(condition))
        {
            return string.Empty;
        }

        return "and " + condition;
    }

    private string GetPlayerAttributeName(bool defensive, ExpressionGrouping grouping)
    {
        return grouping.ToColumnName(defensive);
    }

    /// <summary>
    /// Groups are ordered as follows: "team" first when additional stats are requested, then the
    /// play-type groups, then the row's non-play-type groups. A group clause is appended after a
    /// space only when at least one group exists.
    /// </summary>
    private string AppendGrouping(string expression, TeamFilter filter, IReportRow reportRow, bool withAdditionalStats = false)
    {
        var groups = new List<string>();

        if (withAdditionalStats)
        {
            groups.Add("team");
        }

        // This counts the positive entries in Plays and subtracts one. For example, Plays {3, 5,
        // 0} gives 2 - 1 = 1, and a row with no positive entries gives -1.
        var playTypes = reportRow.Plays.Count(p=>p> 0) - 1;
        
        var playTypesGroups = ReportExpressionExtensions.GetPlayTypesGroupNames(playTypes).ToList();
        groups.AddRange(playTypesGroups);

        var nonPlayTypesGroups = this.GetNonPlayTypesGroupsNames(reportRow, filter.Defensive);
        
        groups.AddRange(nonPlayTypesGroups);
        
        var report = new StringBuilder(expression);

        if (groups.Any())
        {
            report.Append(" ");
            report.Append(groups.ToGroupClause());
        }

        return report.ToString();
    }

    /// <summary>
    /// Lineup rows add the lineup when LineupId is set and the player when PlayerId is set.
    /// GameOpponent rows add the game opponent when GameId is positive, plus the player. Any other
    /// grouping adds the row's own grouping only when a PlayerId is set. Each grouping is then
    /// mapped to a column name for the defensive or offensive side.
    /// </summary>
    private List<string> GetNonPlayTypesGroupsNames(IReportRow report, bool defensive)
    {
        var groups = new List<ExpressionGrouping>();

        void AddIfConditionMet(bool condition, ExpressionGrouping groupingToAdd)
        {
            if (condition)
            {
                groups.Add(groupingToAdd);
            }
        }

        switch (report.Expression.Grouping)
        {
            case ExpressionGrouping.Lineup:
                AddIfConditionMet(report.LineupId != null, ExpressionGrouping.Lineup);
                AddIfConditionMet(report.PlayerId != default, ExpressionGrouping.Player);
                break;
            case ExpressionGrouping.GameOpponent:
                AddIfConditionMet((report.GameId > 0), ExpressionGrouping.GameOpponent);
                AddIfConditionMet(report.PlayerId != default, ExpressionGrouping.Player);
                break;
            default:
                AddIfConditionMet(report.PlayerId != default, report.Expression.Grouping);
                break;
        }

        return groups.Select(g => GetPlayerAttributeName(defensive, g)).ToList();
    }
}
