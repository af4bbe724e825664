/*
 * Turns data filters into query string expressions. A single filter goes through a converter from
 * DataFilterStringExpressionConverterFactory, a list of filters is ANDed, and tag filters are
 * chained through LinkExpressions using their own logical operators. It also answers facet and
 * selection questions about filters, and it builds the competition condition for API requests by
 * mapping a combined regular-and-playoffs competition onto per-league competition ids.
 */
using Pelberia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Games;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Model.Extensions;

public static class DataFilterExtensions
{
  /// <summary>
  /// A SubCompositeFilter has no facets when FacetGroups is null or every group is empty, and All
  /// over no groups is true. Any other filter checks AllFacets, where null also means none.
  /// </summary>
  public static bool HasNoFacets(this IDataFilter filter) => filter is SubCompositeFilter subCompositeFilter
    ? subCompositeFilter.FacetGroups?.All(fg => fg.IsEmpty) ?? true
    : filter.AllFacets?.IsEmpty ?? true;

  public static string GetStringExpression(this IEnumerable<IDataFilter> filters, IFilteringContext? context = null)
  {
    ModelContract.RequiresArgumentNotNull(filters is not null, nameof(filters));

    // Empty filters are dropped before ANDing, and so are filters whose expression comes back null
    // or empty, so no blank terms are added.
    return DataFilterStringExpression.And(filters
        .Where(filter => !filter.IsEmpty)
        .Select(filter => filter.GetStringExpression(context))
        .Where(expr => !string.IsNullOrEmpty(expr))
        .ToList());
  }

  public static string GetStringExpression(this IFilter filter, IFilteringContext? context = null)
  {
    ModelContract.RequiresArgumentNotNull(filter is not null, nameof(filter));

    // Every way out of this method gives an empty string rather than null: an empty data filter,
    // no converter for this filter and context, or a null expression.
    if (filter is IDataFilter dataFilter && dataFilter.IsEmpty)
    {
      return string.Empty;
    }

    var converter = DataFilterStringExpressionConverterFactory.Instance.GetConverter(filter, context);
    if (converter == null)
    {
      return string.Empty;
    }

    var expression = converter.GetExpression(filter);

    return expression == null ? string.Empty : expression.Expression;
  }

  public static string? GetStringExpression(this IReadOnlyCollection<ITagDataFilter> tagFilters)
  {
    ModelContract.RequiresArgumentNotNull(tagFilters is not null, nameof(tagFilters));

    var containers = tagFilters.ToList();
    if (containers.Any() == false)
    {
      throw new InvalidOperationException("tagFilters list is empty.");
    }

    if (containers.Count == 1)
    {
      return containers.First().GetStringExpression();
    }

    // The loop folds the containers from index 1 onward, joining each one to the running result
    // with its own Operator. The first container is then joined to that result with the second
    // container's Operator, so the first container's Operator is never read. For A, B (Or), C
    // (And) this gives Or(null, B), then And(that, C), then Or(A, that).
    string? string2 = null;
    foreach (var item in containers.Skip(1))
    {
      var string1 = item.GetStringExpression();
      string2 = LinkExpressions(item.Operator, string2, string1);
    }

    var lastContainer = containers.ElementAt(0);
    string2 = LinkExpressions(containers.ElementAt(1).Operator, lastContainer.GetStringExpression(), string2);

    return string2;
  }

  public static IReadOnlyCollection<int> GetSelectedIds<TFilter, TValue>(
      this DataFilterValueFacetGroup<TFilter, TValue> dataFilter)

      where TFilter : DataFilterValueFacetGroup<TFilter, TValue>, IDataFilter, new()
      where TValue : IEnumEntity
  {
    // Returns the Value of each entry that is both selected and visible, as an array.
    return dataFilter.GetSelectedAndVisibleValues().Select(e => e.Value).ToArray();
  }

  private static string GetStringExpression(this ITagDataFilter tagFilter) => GetStringExpression(tagFilter.Filter);
  private static string LinkExpressions(LogicalOperator logicalOperator, params string[] expressions)
  {
    return logicalOperator switch
    {
      LogicalOperator.And => DataFilterStringExpression.And(expressions),
      LogicalOperator.Or => DataFilterStringExpression.Or(expressions),
      _ => throw new NotSupportedException<LogicalOperator>(logicalOperator),
    };
  }

  #region API filters
  public static string? GetCompetitionCondition(this EntityId leagueId, EntityId competitionId)
  {
    // An empty competition id means no condition, and null is returned for it.
    if (!competitionId.IsEmpty)
    {
      var competitionValueText = DataFilterExtensions.GetCompetitionIids(leagueId.Iid, competitionId.Iid);
      return DataFilterStringExpression.Build("competition", competitionValueText);
    }
    return null;
  }

  public static uint[]? GetCompetitionIids(this uint leagueIid, uint competitionIid)
  {
    // Only NBA and WNBA use regular & all-star & playoffs - other leagues treat them as separate seasons
    if (competitionIid == (uint)DbConstants.Competitions.RegularAndPlayoffs)
    {
      switch (leagueIid)
      {
        case 1:
          return [
              2u,
              5u
          ];
        case 2:
          return [
              154u,
              155u
              ];
      }

      return null;
    }

    // Any other competition maps to a single-element array of itself, except 0, which maps to an
    // empty array. A combined competition in a league not listed above gives null.
    return competitionIid == 0 ? Array.Empty<uint>() : new uint[] { competitionIid };
  }

  public static ITeamSelection ToTeamSelection(this TeamFilter teamFilter)
  {
    return new TeamSelectionAdapter(teamFilter);
  }
  #endregion
}
