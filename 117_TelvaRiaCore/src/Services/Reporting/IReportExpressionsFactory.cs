/*
 * Builds report query expressions for several callers. It returns per-play-type descriptors for a
 * tag, string expressions for overall filters, tags and the video player, and game statistics
 * descriptors. It also returns the filtering context that the string builders take.
 */
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

public interface IReportExpressionsFactory
{
    /// <summary>
    /// additionalGrouping defaults to null, the same default as
    /// IReportDetailsProvider.GetReportDetails.
    /// </summary>
    IReadOnlyCollection<ReportExpressionDescriptor> GetExpressionsWithPlayTypeWithGrouping(IReadOnlyCollection<IDataFilter> combinedFilters, TagPlaceholder tag, string additionalGrouping = null);
    /// <summary>
    /// takeAllFilters defaults to false, so callers that omit it always get the false case.
    /// </summary>
    string BuildOverallExpression(IReadOnlyCollection<IDataFilter> dataFilters, IFilteringContext context, bool takeAllFilters = false);
    /// <summary>
    /// context is optional here and defaults to null, unlike BuildOverallExpression where it must
    /// be given.
    /// </summary>
    string BuildTagExpression(ReportExpression reportExpression, IFilteringContext context = null);
    /// <summary>
    /// The four game statistics builders share this parameter list; unlike
    /// IGameStatsServiceBase.GetGameStats, they take no division.
    /// </summary>
    ReportExpressionDescriptor GetExpressionForGameStats(EntityId league, EntityId season, EntityId competition, EntityId team);
    ReportExpressionDescriptor GetExpressionForGameStatsByPlayTypes(EntityId league, EntityId season, EntityId competition, EntityId team);
    ReportExpressionDescriptor GetExpressionForGameStatsByShotTypes(EntityId league, EntityId season, EntityId competition, EntityId team);
    ReportExpressionDescriptor GetExpressionForGameStatsByShotDistances(EntityId league, EntityId season, EntityId competition, EntityId team);
    /// <summary>
    /// The three overloads differ only in their source tags: none, one TagPlaceholder, or an array
    /// of them.
    /// </summary>
    string GetExpressionForVideoPlayer(ICompositeFilter compositeFilter, IReportRow reportRow, bool withAdditionalStats);
    string GetExpressionForVideoPlayer(ICompositeFilter compositeFilter, IReportRow reportRow, TagPlaceholder sourceTag, bool withAdditionalStats);
    string GetExpressionForVideoPlayer(ICompositeFilter compositeFilter, IReportRow reportRow, TagPlaceholder[] sourceTags, bool withAdditionalStats);
    /// <summary>
    /// Returns an IFilteringContext, the type that BuildOverallExpression and BuildTagExpression
    /// accept.
    /// </summary>
    IFilteringContext GetFilteringContext(IReadOnlyCollection<IDataFilter> combinedFilters, ExpressionGrouping grouping, bool withAdditionalStats);
}
