/*
 * Turns a fielder-position filter into a "touches" match expression, or an empty expression when
 * the filter is empty. Selected position facets are ORed through the overridable
 * GetFielderPositionExpression. When the filter also carries selected fielder ids, that position
 * clause is paired with each fielder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal abstract class FielderPositionExpressionConverterBase<T> : IDataFilterExpressionConverter<T, DataFilterStringExpression> where T : IDataFilter
{
	public DataFilterStringExpression GetExpression(T filter, FilterExpressionContext context = FilterExpressionContext.Default)
	{
		ModelContract.RequiresArgumentNotNull(filter != null, "filter");
		return (DataFilterStringExpression)((!filter.IsEmpty) ? GetMatchExpression(filter) : string.Empty);
	}

	private string GetMatchExpression(T filter)
	{
		// Copied to an array once, because the ids are tested for emptiness here and enumerated
		// again when the fielder clauses are built.
		EntityId[] fielderIds = GetSelectedFielderIds(filter).ToArray();
		IEnumerable<string> fielderExpressions = null;
		bool hasFielders = !fielderIds.IsEmpty();
		if (hasFielders)
		{
		    fielderExpressions = fielderIds.Select((EntityId sf) => "fielder eq " + sf.ToId());
		}
		string positionExpr = DataFilterStringExpression.Or(filter.AllFacets.Cast<ISelectableModel<FielderPositionFilterOption>>().Where((ISelectableModel<FielderPositionFilterOption> facet) => facet.IsSelected)
		    .Select((ISelectableModel<FielderPositionFilterOption> facet) => GetFielderPositionExpression(facet.Model)));
		if (!hasFielders)
		{
			return DataFilterStringExpression.Match("touches", new string[1] { positionExpr });
		}
		// Fielders A and B with position clause P give touches matching (fielder eq A and P) or
		// (fielder eq B and P), so every fielder shares the same position clause.
		return DataFilterStringExpression.Match("touches", new string[1]
		{
			DataFilterStringExpression.Or(from fe in fielderExpressions
				select DataFilterStringExpression.And(fe, positionExpr))
		});
	}

	private static IEnumerable<EntityId> GetSelectedFielderIds(T filter)
	{
		// Only filters deriving from FielderPositionFilterBase supply fielder ids; any other T
		// yields none, so only the position clause is matched.
		if (filter is FielderPositionFilterBase { } fielderPositionFilterBase)
		{
			return fielderPositionFilterBase.SelectedFielderIds;
		}
		return [];
	}

	/// <summary>
	/// The default gives an empty clause for every option; subclasses override it to map each
	/// option to its expression text.
	/// </summary>
	protected virtual string GetFielderPositionExpression(FielderPositionFilterOption value)
	{
		return string.Empty;
	}
}
