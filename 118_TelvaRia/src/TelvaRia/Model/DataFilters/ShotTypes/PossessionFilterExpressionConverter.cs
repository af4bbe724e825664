/*
 * Turns the possession filter's two flags into a "play" expression of numeric ids.
 */
using System.Collections.Generic;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.Possession;

namespace TelvaRia.Model.DataFilters.ShotTypes;

public sealed class PossessionFilterExpressionConverter : DataFilterExpressionConverter<PossessionFilter, DataFilterStringExpression>
{
	private const int PossessionId = 1;

	private const int NonPossessionId = 2;

	public override DataFilterStringExpression GetExpression(PossessionFilter filter)
	{
		ModelContract.RequiresArgumentNotNull(filter != null, "filter");

		// The result is empty whenever the context asks for additional stats, whatever is
		// selected.
		if (filter.IsEmpty || Context.WithAdditionalStats)
		{
			return DataFilterStringExpression.Empty;
		}

		// With both flags set, the ids are [1, 2]; with only NonPossession set, they are [2].
		List<int> possessionIds = new List<int>();
		if (filter.Possession)
		{
			possessionIds.Add(PossessionId);
		}

		if (filter.NonPossession)
		{
			possessionIds.Add(NonPossessionId);
		}

		return DataFilterStringExpression.Build("play", possessionIds.ToArray());
	}
}
