/*
 * Turns an arm-release-angle filter into a string filter expression that matches the selected
 * angles and, when pitchers are chosen, ties those angles to each pitcher.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;
public sealed class PitcherArmReleaseAngleExpressionConverter : IDataFilterExpressionConverter<PitcherArmReleaseAngleFilter, DataFilterStringExpression> {
	public DataFilterStringExpression GetExpression(PitcherArmReleaseAngleFilter filter, FilterExpressionContext context = FilterExpressionContext.Default) {
		return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
	}

	private static string GetMatchExpression(PitcherArmReleaseAngleFilter filter) {
		bool hasPitcherFilter = !filter.SelectedPitcherIds.IsEmpty();

		IEnumerable<string>? pitcherExpr = null;
		if (hasPitcherFilter) {
			pitcherExpr = filter.SelectedPitcherIds.Select(sf => $"pitcher eq {sf.ToId()}");
		}

		// Selected angle facets become their integer values under the armreleaseangle field.
		var ArmReleaseAngleExpr = DataFilterStringExpression.Build("armreleaseangle", filter
			.AllFacets
			.Cast<ISelectableModel<ArmReleaseAngle>>()
			.Where(facet => facet.IsSelected)
			.Select(facet => facet.Model)
			.Cast<int>()
			.ToArray());

		if (hasPitcherFilter is false) {
			return ArmReleaseAngleExpr;
		}

		// Pitchers A and B give (pitcher eq A and angles) or (pitcher eq B and angles), so the
		// angle test applies per pitcher.
		var sourceFieldCondition = DataFilterStringExpression.Or(pitcherExpr.Select(fe => DataFilterStringExpression.And(fe, ArmReleaseAngleExpr)));
		return sourceFieldCondition;
	}
}
