using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The converter for <see cref="FielderFieldingExtraEffortFilter"/> filter resulting in a string-based
/// expression that can be used as a filter parameter in API calls for getting multiple 'ProGame(s)' data.
/// </summary>
public sealed class FielderFieldingExtraEffortExpressionConverter
	: IDataFilterExpressionConverter<FielderFieldingExtraEffortFilter, DataFilterStringExpression> {
	/// <summary>
	/// Gets a <see cref="DataFilterStringExpression"/> instance of the convened <paramref name="filter"/>, to be later
	/// used in API calls for getting multiple 'ProGame(s)' data.
	/// </summary>
	/// <remarks>
	/// This method converts the specified <paramref name="filter"/> of type <see cref="FielderFieldingExtraEffortFilter"/>
	/// into a string-based expression. In scenarios where
	/// <see cref="FielderFieldingExtraEffortFilter"/> is empty it will return string with <see cref="string.Empty"/> value.
	/// </remarks>
	/// <param name="filter">The instance of the <see cref="FielderFieldingExtraEffortFilter"/> to be used as a base for
	/// generating a string-based expression.
	/// </param>
	/// <param name="context">The <see cref="FilterExpressionContext"/> directing which expression related logic to use
	/// (this parameter is ignored by the invoked method).
	/// </param>
	/// <returns>An instance of the <see cref="DataFilterStringExpression"/> to be used in API calls for
	/// getting multiple 'ProGame(s)' data.
	/// </returns>
	public DataFilterStringExpression GetExpression(FielderFieldingExtraEffortFilter filter,
		FilterExpressionContext context = FilterExpressionContext.Default) =>
		filter.IsEmpty ? string.Empty :
		GetMatchExpression(filter);

	/// <summary>
	/// With no fielders chosen, any touch with a selected extra effort matches; otherwise each
	/// chosen fielder is paired with the effort list.
	/// </summary>
	private static string GetMatchExpression(FielderFieldingExtraEffortFilter filter) {
		bool isPartialMatch = !filter.SelectedFielderIds.IsEmpty();

		IEnumerable<string>? selectedFielders = null;

		if (isPartialMatch) {
			// Deferred query; it is only enumerated in the partial-match branch.
			selectedFielders = filter.SelectedFielderIds.Select(sf => $"fielder eq {sf.ToId()}");
		}

		// Built once and reused inside every fielder clause.
		string fieldingExtraEffortExpr = DataFilterStringExpression.Build(ExpressionKeywords.FieldingExtraEffort,
			filter.AllFacets
				.Cast<ISelectableModel<FieldingExtraEfforts>>()
				.Where(facet => facet.IsSelected)
				.Select(facet => facet.Model.ToApiInt())
				.ToArray());

		if (!isPartialMatch) {
			return DataFilterStringExpression.Match(ExpressionKeywords.Touches,
				fieldingExtraEffortExpr);
		}

		// Example: fielders 7 and 9 give one touches match holding "fielder eq 7 and efforts" or
		// "fielder eq 9 and efforts".
		return DataFilterStringExpression.Match(ExpressionKeywords.Touches,
			DataFilterStringExpression.Or(
				selectedFielders!.Select(fe =>
					DataFilterStringExpression.And(fe, fieldingExtraEffortExpr)),
				// do not enclose in brackets, as the outer Match encloses in quotes
				enclose: false));
	}
}
