using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The converter for <see cref="FielderFieldingDirectionFilter"/> filter resulting in a string-based
/// expression that can be used as a filter parameter in API calls for getting multiple 'ProGame(s)' data.
/// </summary>
public sealed class FielderFieldingDirectionExpressionConverter
	: IDataFilterExpressionConverter<FielderFieldingDirectionFilter, DataFilterStringExpression> {
	/// <summary>
	/// Gets a <see cref="DataFilterStringExpression"/> instance of the convened <paramref name="filter"/>, to be later
	/// used in API calls for getting multiple 'ProGame(s)' data.
	/// </summary>
	/// <remarks>
	/// This method converts the specified <paramref name="filter"/> of type <see cref="FielderFieldingDirectionFilter"/>
	/// into a string-based expression. In scenarios where
	/// <see cref="FielderFieldingDirectionFilter"/> is empty it will return string with <see cref="string.Empty"/> value.
	/// </remarks>
	/// <param name="filter">The instance of the <see cref="FielderFieldingDirectionFilter"/> to be used as a base for
	/// generating a string-based expression.
	/// </param>
	/// <param name="context">The <see cref="FilterExpressionContext"/> directing which expression related logic to use
	/// (this parameter is ignored by the invoked method).
	/// </param>
	/// <returns>An instance of the <see cref="DataFilterStringExpression"/> to be used in API calls for
	/// getting multiple 'ProGame(s)' data.
	/// </returns>
	public DataFilterStringExpression GetExpression(FielderFieldingDirectionFilter filter,
		FilterExpressionContext context = FilterExpressionContext.Default) =>
		filter.IsEmpty ? string.Empty :
		GetMatchExpression(filter);

	/// <summary>
	/// With no fielders chosen, any touch with a selected direction matches; otherwise each chosen
	/// fielder is paired with the direction list.
	/// </summary>
	private static string GetMatchExpression(FielderFieldingDirectionFilter filter) {
		bool isPartialMatch = !filter.SelectedFielderIds.IsEmpty();

		IEnumerable<string>? selectedFielders = null;

		if (isPartialMatch) {
			// Deferred query; it is only enumerated in the partial-match branch.
			selectedFielders = filter.SelectedFielderIds.Select(sf => $"fielder eq {sf.ToId()}");
		}

		// Built once and reused inside every fielder clause.
		string fieldingDirectionExpr = DataFilterStringExpression.Build(ExpressionKeywords.FieldingDirections,
			filter.AllFacets
				.Cast<ISelectableModel<FieldingDirections>>()
				.Where(facet => facet.IsSelected)
				.Select(facet => facet.Model.ToApiInt())
				.ToArray());

		if (!isPartialMatch) {
			return DataFilterStringExpression.Match(ExpressionKeywords.Touches, fieldingDirectionExpr);
		}

		// Example: fielders 7 and 9 give one touches match holding "fielder eq 7 and directions"
		// or "fielder eq 9 and directions".
		return DataFilterStringExpression.Match(ExpressionKeywords.Touches,
			DataFilterStringExpression.Or(
				selectedFielders!.Select(fe => DataFilterStringExpression.And(fe, fieldingDirectionExpr)),
				// do not enclose in brackets, as the outer Match encloses in quotes
				enclose: false));
	}
}
