/*
 * Turns a multiple-player selection into one parenthesized filter expression: each selected
 * season, player and team triple becomes its own clause, the clauses are joined with " or ", and
 * an empty filter yields the empty expression.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;

namespace Pelberia.Baseball.Model.DataFilters.PlayerSeasons;

public class MultiplePlayerFilterExpressionConverter : IDataFilterExpressionConverter<MultiplePlayersFilter,
	DataFilterStringExpression> {
	public DataFilterStringExpression GetExpression(MultiplePlayersFilter filter,
		FilterExpressionContext context = FilterExpressionContext.Default) {
		ModelContract.RequiresArgumentNotNull(filter is not null, nameof(filter));

		if (filter.IsEmpty)
			return DataFilterStringExpression.Empty;

		string expr = string.Join(" or ",
			filter.Selected.Select(s => GetExpression(s.Season, s.Player, s.Team, filter.PlayerType)));

		return new DataFilterStringExpression($"({expr})");
	}

	private string GetExpression(EntityId season, EntityId player, EntityId team,
		PlayerFilterType type) {
		// The switch has only a discard arm, so every player type goes to the team expression;
		// when that comes back blank, the team clause is left out of the triple.
		string teamExpr = type switch {
			_ => ExpressionKeywords.GetTeamExpression(team.ToId(), type),
		};

		return string.IsNullOrWhiteSpace(teamExpr) ?
			$"{ExpressionKeywords.Season} eq {season.ToId()} and {ExpressionKeywords.GetPlayerExpression(player.ToId(), type, true)}" :
			$"{ExpressionKeywords.Season} eq {season.ToId()} and {ExpressionKeywords.GetPlayerExpression(player.ToId(), type, true)} and {teamExpr}";
	}
}
