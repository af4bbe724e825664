/*
 * Static extension helpers that connect report filter expression trees, tag report columns,
 * leaderboard row properties and report payload building. Filter queries walk a ReportExpression
 * tree recursively: ConstantExpression leaves carry a filter in Value, and BinaryExpression nodes
 * are descended through Left then Right. Column and property translation rests on one table of
 * column/property pairs, which is turned into two static dictionaries, one per direction, when the
 * class is first used. The payload builders ask an IReportExpressionsFactory for expressions for
 * each tag and wrap them with the team id taken from a composite filter.
 */
using Pelberia;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Extensions;

public static class ReportExpressionExtensions
{
    /// <summary>
    /// Column-to-property map built during static initialization, so a duplicate column in the
    /// table would make ToDictionary throw and leave every member of this class unusable.
    /// </summary>
    private static readonly Dictionary<TagReportsColumn, string> _leaderboardPropertyNamesDict = GetLeaderboardPropertyNamesDictionary();

    /// <summary>
    /// Property-to-column map from the same table; a duplicate property name throws the same way,
    /// and lookups use the default case-sensitive string comparison.
    /// </summary>
    private static readonly Dictionary<string, TagReportsColumn> _leaderboardColumnsDict = GetLeaderboardColumnsDictionary();

    /// <summary>
    /// Flattens the tree and then keeps only filters of TFilter, in leaf order; a tree with no such
    /// filter yields an empty array.
    /// </summary>
    public static IReadOnlyCollection<TFilter> GetTagFilters<TFilter>(
        this ReportExpression expression)
        where TFilter : IFilter =>
        GetAllTagFilters(expression)
            .OfType<TFilter>()
            .ToArray();

    /// <summary>
    /// Leaves are collected depth-first, left before right, and duplicates are kept; a root whose
    /// Left combines filters A and B and whose Right is leaf C gives [A, B, C].
    /// </summary>
    public static IReadOnlyCollection<IFilter> GetAllTagFilters(
        this ReportExpression expression)
    {
        var result = new List<IFilter>();

        GetAllTagFiltersBase(expression, result);

        return result;
    }

    /// <summary>
    /// Returns true as soon as any ConstantExpression leaf has LeaderboardsDisabled set, checking
    /// the left subtree fully before the right.
    /// </summary>
    public static bool IsLeaderboardsDisabled(
        this ReportExpression expression)
    {
        if (expression is ConstantExpression constantExpression)
        {
            return constantExpression.Value.LeaderboardsDisabled;
        }

        if (expression is BinaryExpression binaryExpression)
        {
            if (IsLeaderboardsDisabled(binaryExpression.Left))
            {
                return true;
            }
            if (IsLeaderboardsDisabled(binaryExpression.Right))
            {
                return true;
            }
        }

        // Reached for node types other than constant or binary, and for binary nodes where neither
        // side reported disabled leaderboards.
        return false;
    }

    /// <summary>
    /// Only counting columns are mapped; derived columns such as percentages, Ppp or GamesPlayed
    /// throw NotSupportedException.
    /// </summary>
    public static FiltrationStatistic ToFiltrationStatistic(
        this TagReportsColumn tagReportsColumn)
    {
        return tagReportsColumn switch
        {
            TagReportsColumn.Possessions => FiltrationStatistic.Poss,
            TagReportsColumn.PointsMade => FiltrationStatistic.PPP,
            TagReportsColumn.Turnover => FiltrationStatistic.TO,
            TagReportsColumn.ShotAttempt => FiltrationStatistic.FGA,
            TagReportsColumn.ShotMade => FiltrationStatistic.FGM,
            TagReportsColumn.ShotMiss => FiltrationStatistic.FGMiss,
            TagReportsColumn.Shot2Attempt => FiltrationStatistic.FG2A,
            TagReportsColumn.Shot2Made => FiltrationStatistic.FG2M,
            TagReportsColumn.Shot2Miss => FiltrationStatistic.FG2Miss,
            TagReportsColumn.Shot3Attempt => FiltrationStatistic.FG3A,
            TagReportsColumn.Shot3Made => FiltrationStatistic.FG3M,
            TagReportsColumn.Shot3Miss => FiltrationStatistic.FG3Miss,
            TagReportsColumn.FtAttempt => FiltrationStatistic.FTA,
            TagReportsColumn.FtMade => FiltrationStatistic.FTM,
            TagReportsColumn.FtMiss => FiltrationStatistic.FTMiss,
            TagReportsColumn.Assist => FiltrationStatistic.AST,
            TagReportsColumn.Steal => FiltrationStatistic.STL,
            TagReportsColumn.Stolen => FiltrationStatistic.STLD,
            TagReportsColumn.Block => FiltrationStatistic.BLK,
            TagReportsColumn.Blocked => FiltrationStatistic.BLKD,
            TagReportsColumn.TotalRebound => FiltrationStatistic.TRB,
            TagReportsColumn.OffensiveRebound => FiltrationStatistic.ORB,
            TagReportsColumn.DefensiveRebound => FiltrationStatistic.DRB,
            TagReportsColumn.Foul => FiltrationStatistic.FoulDrawn,
            TagReportsColumn.PlusOne => FiltrationStatistic.FGPlus,

            _ => throw new NotSupportedException<TagReportsColumn>(tagReportsColumn),
        };
    }

    public static bool IsPbpsStatistic(
        this FiltrationStatistic filtrationStatistic)
    {
        return filtrationStatistic is
                FiltrationStatistic.AST
                or FiltrationStatistic.STL
                or FiltrationStatistic.STLD
                or FiltrationStatistic.BLK
                or FiltrationStatistic.BLKD
                or FiltrationStatistic.DRB
                or FiltrationStatistic.ORB
                or FiltrationStatistic.TRB
                or FiltrationStatistic.FoulDrawn;
    }

    /// <summary>
    /// Unlike the FiltrationStatistic overload, this set also holds derived columns
    /// (AssistToTurnovers, StealPercentage, BlockPercentage), which ToFiltrationStatistic rejects,
    /// so calling ToFiltrationStatistic on a column that passes this check can still throw.
    /// </summary>
    public static bool IsPbpsStatistic(
        this TagReportsColumn column)
    {
        return column is TagReportsColumn.Assist
            or TagReportsColumn.AssistToTurnovers
            or TagReportsColumn.Steal
            or TagReportsColumn.Stolen
            or TagReportsColumn.StealPercentage
            or TagReportsColumn.Block
            or TagReportsColumn.Blocked
            or TagReportsColumn.BlockPercentage
            or TagReportsColumn.DefensiveRebound
            or TagReportsColumn.OffensiveRebound
            or TagReportsColumn.TotalRebound
            or TagReportsColumn.Foul;
    }

    /// <summary>
    /// Throws for columns missing from the table rather than returning null, unlike
    /// FromLeaderboardPropertyToEnum.
    /// </summary>
    public static string ToLeaderboardBasePropertyName(
        this TagReportsColumn tagReportsColumn)
    {
        if (!_leaderboardPropertyNamesDict.ContainsKey(tagReportsColumn))
        {
            throw new NotSupportedException<TagReportsColumn>(tagReportsColumn);
        }

        return _leaderboardPropertyNamesDict[tagReportsColumn];
    }

    /// <summary>
    /// When the row property has type LeaderboardsValue, total true yields "Name.Total" and false
    /// yields "Name.PerGame"; any other property type returns the bare name whatever total is.
    /// </summary>
    public static string ToLeaderboardPropertyName(
        this TagReportsColumn tagReportsColumn,
        bool total)
    {
        var basePropertyName = ToLeaderboardBasePropertyName(tagReportsColumn);

        // The table uses nameof on LeaderboardsRowViewModel, which keeps each name matching a
        // property of that type; a name that failed to resolve would make the type check below
        // throw NullReferenceException.
        var propertyInfo = typeof(LeaderboardsRowViewModel).GetProperty(basePropertyName)!;

        if (propertyInfo.PropertyType == typeof(LeaderboardsValue))
        {
            var actualPropertyName = total
                ? "Total"
                : "PerGame";

            return $"{basePropertyName}.{actualPropertyName}";
        }

        return basePropertyName;
    }

    /// <summary>
    /// Reverses ToLeaderboardPropertyName; a name that does not match the table after stripping
    /// returns null instead of throwing.
    /// </summary>
    public static TagReportsColumn? FromLeaderboardPropertyToEnum(
        this string propertyName)
    {
        // Both suffixes are removed wherever they occur, so "DefReb.PerGame" and "DefReb.Total"
        // both reduce to "DefReb", which maps to DefensiveRebound.
        propertyName = propertyName
            .Replace(".Total", string.Empty)
            .Replace(".PerGame", string.Empty);

        if (!_leaderboardColumnsDict.ContainsKey(propertyName))
        {
            return null;
        }

        return _leaderboardColumnsDict[propertyName];
    }

    /// <summary>
    /// Only raw counting columns are checked; every other column, including GamesPlayed and all
    /// percentages, returns false.
    /// </summary>
    public static bool HasNonZeroValue(
        this IReportRow row,
        TagReportsColumn column)
    {
        // The row model's property names differ from the column names in places (Ftattempt,
        // DefReb, TotReb), so each case is matched to its property by hand.
        var model = row.Model;

        return column switch
        {
            TagReportsColumn.Possessions => model.Possessions != 0,
            TagReportsColumn.PointsMade => model.PointsMade != 0,
            TagReportsColumn.Turnover => model.Turnover != 0,
            TagReportsColumn.ShotAttempt => model.ShotAttempt != 0,
            TagReportsColumn.ShotMade => model.ShotMade != 0,
            TagReportsColumn.ShotMiss => model.ShotMiss != 0,
            TagReportsColumn.Shot2Attempt => model.Shot2Attempt != 0,
            TagReportsColumn.Shot2Made => model.Shot2Made != 0,
            TagReportsColumn.Shot2Miss => model.Shot2Miss != 0,
            TagReportsColumn.Shot3Attempt => model.Shot3Attempt != 0,
            TagReportsColumn.Shot3Made => model.Shot3Made != 0,
            TagReportsColumn.Shot3Miss => model.Shot3Miss != 0,
            TagReportsColumn.FtAttempt => model.Ftattempt != 0,
            TagReportsColumn.FtMade => model.Ftmade != 0,
            TagReportsColumn.FtMiss => model.Ftmiss != 0,
            TagReportsColumn.Assist => model.Assist != 0,
            TagReportsColumn.Steal => model.Steal != 0,
            TagReportsColumn.Stolen => model.Stolen != 0,
            TagReportsColumn.Block => model.Block != 0,
            TagReportsColumn.Blocked => model.Blocked != 0,
            TagReportsColumn.DefensiveRebound => model.DefReb != 0,
            TagReportsColumn.OffensiveRebound => model.OffReb != 0,
            TagReportsColumn.TotalRebound => model.TotReb != 0,
            TagReportsColumn.Foul => model.Foul != 0,
            TagReportsColumn.PlusOne => model.PlusOne != 0,

            _ => false,
        };
    }

    /// <summary>
    /// Single throws InvalidOperationException when the collection holds zero or more than one
    /// ReportsSetViewModel; other subclasses of the base type are ignored.
    /// </summary>
    public static ReportsSetViewModel GetEditableReportsSet(
        this IReadOnlyCollection<ReportsSetViewModelBase> reportsSets)
    {
        return reportsSets.OfType<ReportsSetViewModel>().Single();
    }

    /// <summary>
    /// Returns null when there is none, but still throws when more than one ReportsSetViewModel is
    /// present.
    /// </summary>
    public static ReportsSetViewModel? GetEditableReportsSetOrDefault(
        this IReadOnlyCollection<ReportsSetViewModelBase> reportsSets)
    {
        return reportsSets.OfType<ReportsSetViewModel>().SingleOrDefault();
    }

    /// <summary>
    /// maxLevel is inclusive: 2 gives plays.0, plays.1 and plays.2; -1 gives an empty sequence, and
    /// anything below -1 makes Enumerable.Range throw ArgumentOutOfRangeException.
    /// </summary>
    public static IEnumerable<string> GetPlayTypesGroupNames(int maxLevel) =>
        Enumerable
            .Range(0, maxLevel + 1)
            .Select(i => $"plays.{i}");

    /// <summary>
    /// Distinct keeps the first occurrence in order, so ["plays.0", "team", "plays.0"] becomes
    /// "group plays.0, team"; an empty input gives "group " with a trailing space.
    /// </summary>
    public static string ToGroupClause(this IEnumerable<string> groupNames) =>
        $"group {string.Join(", ", groupNames.Distinct())}";

    /// <summary>
    /// Builds one TagPayload per tag in tagsToInclude order, all sharing the same filters and team
    /// id.
    /// </summary>
    public static ReportPayload BuildReportPayload(
        this IReportExpressionsFactory reportExpressionsFactory,
        IReadOnlyCollection<TagPlaceholder> tagsToInclude,
        ICompositeFilter compositeFilter,
        string? additionalGrouping = null)
    {
        // Computed once and reused for every tag.
        var filters = compositeFilter.GetActiveAndCurrentlyAvailableFilters();

        // The payload's team id comes from the TeamFilter child of the composite filter.
        var teamFilter = compositeFilter.GetChildFilter<TeamFilter>();

        var reportPayload = new ReportPayload
        {
            TeamId = teamFilter.TeamId
        };

        foreach (var tagToInclude in tagsToInclude)
        {
            // ToList materializes the factory's sequence so each TagPayload holds a fixed list of
            // expressions.
            var reports = reportExpressionsFactory
                .GetExpressionsWithPlayTypeWithGrouping(filters, tagToInclude, additionalGrouping)
                .ToList();

            var tagPayload = new TagPayload(reports, tagToInclude);

            reportPayload.TagPayloads.Add(tagPayload);
        }

        return reportPayload;
    }

    /// <summary>
    /// additionalGrouping is not passed on, so every payload gets the default null grouping;
    /// payloads follow the order of compositeFilters.
    /// </summary>
    public static MultiReportPayload BuildMultiReportPayload(
        this IReportExpressionsFactory reportExpressionsFactory,
        IReadOnlyCollection<TagPlaceholder> tagsToInclude,
        IReadOnlyCollection<ICompositeFilter> compositeFilters) =>
        new(compositeFilters
            .Select(compositeFilter => reportExpressionsFactory.BuildReportPayload(tagsToInclude, compositeFilter))
            .ToArray());

    /// <summary>
    /// Appends leaves in pre-order into the shared list; expression types other than constant or
    /// binary add nothing.
    /// </summary>
    private static void GetAllTagFiltersBase(
        ReportExpression expression,
        List<IFilter> listToPopulate)
    {
        if (expression is ConstantExpression constantExpression)
        {
            listToPopulate.Add(constantExpression.Value);
        }

        if (expression is BinaryExpression binaryExpression)
        {
            GetAllTagFiltersBase(binaryExpression.Left, listToPopulate);
            GetAllTagFiltersBase(binaryExpression.Right, listToPopulate);
        }
    }

    /// <summary>
    /// Both dictionaries are built from separate calls to the same table, so they always hold the
    /// same pairs.
    /// </summary>
    private static Dictionary<string, TagReportsColumn> GetLeaderboardColumnsDictionary() =>
        GetLeaderboardColumnsCollection().ToDictionary(i => i.Property, i => i.Column);

    private static Dictionary<TagReportsColumn, string> GetLeaderboardPropertyNamesDictionary() =>
        GetLeaderboardColumnsCollection().ToDictionary(i => i.Column, i => i.Property);

    // Reusable collection for building column-property dictionaries
    private static IReadOnlyCollection<(TagReportsColumn Column, string Property)> GetLeaderboardColumnsCollection() => new[]
    {
            // TagReportsColumn lookup table
            (TagReportsColumn.GamesPlayed, nameof(LeaderboardsRowViewModel.GamesPlayed)),
            (TagReportsColumn.Possessions, nameof(LeaderboardsRowViewModel.Possessions)),
            (TagReportsColumn.PointsMade, nameof(LeaderboardsRowViewModel.PointsMade)),
            (TagReportsColumn.Ppp, nameof(LeaderboardsRowViewModel.Ppp)),
            (TagReportsColumn.Turnover, nameof(LeaderboardsRowViewModel.Turnover)),
            (TagReportsColumn.TurnoverPercentage, nameof(LeaderboardsRowViewModel.TurnoverPercentage)),
            (TagReportsColumn.ShotAttempt, nameof(LeaderboardsRowViewModel.ShotAttempt)),
            (TagReportsColumn.ShotMade, nameof(LeaderboardsRowViewModel.ShotMade)),
            (TagReportsColumn.ShotMiss, nameof(LeaderboardsRowViewModel.ShotMiss)),
            (TagReportsColumn.FieldGoalPercentage, nameof(LeaderboardsRowViewModel.FieldGoalPercentage)),
            (TagReportsColumn.AdjustedFieldGoalPercentage, nameof(LeaderboardsRowViewModel.AdjustedFieldGoalPercentage)),
            (TagReportsColumn.Shot2Attempt, nameof(LeaderboardsRowViewModel.Shot2Attempt)),
            (TagReportsColumn.Shot2Made, nameof(LeaderboardsRowViewModel.Shot2Made)),
            (TagReportsColumn.Shot2Miss, nameof(LeaderboardsRowViewModel.Shot2Miss)),
            (TagReportsColumn.Shot2Percentage, nameof(LeaderboardsRowViewModel.Shot2Percentage)),
            (TagReportsColumn.Shot3Attempt, nameof(LeaderboardsRowViewModel.Shot3Attempt)),
            (TagReportsColumn.Shot3Made, nameof(LeaderboardsRowViewModel.Shot3Made)),
            (TagReportsColumn.Shot3Miss, nameof(LeaderboardsRowViewModel.Shot3Miss)),
            (TagReportsColumn.Shot3Percentage, nameof(LeaderboardsRowViewModel.Shot3Percentage)),
            (TagReportsColumn.FtAttempt, nameof(LeaderboardsRowViewModel.FtAttempt)),
            (TagReportsColumn.FtMade, nameof(LeaderboardsRowViewModel.FtMade)),
            (TagReportsColumn.FtMiss, nameof(LeaderboardsRowViewModel.FtMiss)),
            (TagReportsColumn.FtPercentage, nameof(LeaderboardsRowViewModel.FtPercentage)),
            (TagReportsColumn.Assist, nameof(LeaderboardsRowViewModel.Assist)),
            (TagReportsColumn.AssistToTurnovers, nameof(LeaderboardsRowViewModel.AssistToTurnovers)),
            (TagReportsColumn.Steal, nameof(LeaderboardsRowViewModel.Steal)),
            (TagReportsColumn.Stolen, nameof(LeaderboardsRowViewModel.Stolen)),
            (TagReportsColumn.StealPercentage, nameof(LeaderboardsRowViewModel.StealPercentage)),
            (TagReportsColumn.Block, nameof(LeaderboardsRowViewModel.Block)),
            (TagReportsColumn.Blocked, nameof(LeaderboardsRowViewModel.Blocked)),
            (TagReportsColumn.BlockPercentage, nameof(LeaderboardsRowViewModel.BlockPercentage)),
            (TagReportsColumn.DefensiveRebound, nameof(LeaderboardsRowViewModel.DefReb)),
            (TagReportsColumn.OffensiveRebound, nameof(LeaderboardsRowViewModel.OffReb)),
            (TagReportsColumn.TotalRebound, nameof(LeaderboardsRowViewModel.TotReb)),
            (TagReportsColumn.Foul, nameof(LeaderboardsRowViewModel.Foul)),
            (TagReportsColumn.ShootingFoulPercentage, nameof(LeaderboardsRowViewModel.ShootingFoulPercentage)),
            (TagReportsColumn.ScorePercentage, nameof(LeaderboardsRowViewModel.ScorePercentage)),
            (TagReportsColumn.PlusOne, nameof(LeaderboardsRowViewModel.PlusOne)),
            (TagReportsColumn.PlusOnePercentage, nameof(LeaderboardsRowViewModel.PlusOnePercentage)),
        };
}
