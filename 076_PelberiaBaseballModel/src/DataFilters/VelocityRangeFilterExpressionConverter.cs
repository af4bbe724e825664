/*
 * Builds a velocity range expression: each non-empty range facet is widened by a fixed margin,
 * rounded outward to six decimals and written as a keyword >= min and keyword <= max pair, and the
 * pairs are joined by or without brackets.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using CultureInfo = System.Globalization.CultureInfo;

namespace Pelberia.Baseball.Model.DataFilters;

internal static class VelocityRangeFilterExpressionConverter {
	internal const int PrecisionDigits = 6;
	internal static double Precision { get; } = Math.Pow(0.1, PrecisionDigits);

	private static string Format(double value) => value.ToString(CultureInfo.InvariantCulture);
	/// <summary>
	/// Rounds to six decimals but never upward, so the lower bound cannot move inside the range;
	/// e.g. 1.2345678 rounds to 1.234568, which is then lowered to 1.234567.
	/// </summary>
	private static string FormatMin(double value) {
		double rounded = Math.Round(value, PrecisionDigits);

		if (rounded > value) {
			rounded -= Precision;
		}

		return Format(rounded);
	}
	/// <summary>
	/// Mirror of FormatMin: rounding never moves the upper bound down.
	/// </summary>
	private static string FormatMax(double value) {
		double rounded = Math.Round(value, PrecisionDigits);

		if (rounded < value) {
			rounded += Precision;
		}

		return Format(rounded);
	}

	private static double UpdateFilterMin(RangeFilterFacet<double> rangeFilterFacet) {
		CalculateUpdatedFilterMinMaxValues(
			rangeFilterFacet.Minimum,
			rangeFilterFacet.Maximum,
			out var calcMin,
			out _);
		return calcMin;
	}

	private static double UpdateFilterMax(RangeFilterFacet<double> rangeFilterFacet) {
		CalculateUpdatedFilterMinMaxValues(
			rangeFilterFacet.Minimum,
			rangeFilterFacet.Maximum,
			out _,
			out var calcMax);
		return calcMax;
	}

	private static void CalculateUpdatedFilterMinMaxValues(
		double minimum,
		double maximum,
		out double calcMin,
		out double calcMax) {
		// Whole-number bounds are widened by 0.5 below and 0.49 above, so 90 to 95 becomes 89.5 to
		// 95.49; any other bounds use the smaller fixed margins.
		if ((decimal)minimum % 1 == 0 && (decimal)maximum % 1 == 0) {
			calcMin = minimum - 0.5;
			calcMax = maximum + 0.49;
		}
		else {
			calcMin = minimum - 0.310686;
			calcMax = maximum + 0.3044719;
		}
	}

	internal static string GetExpression(string keyword, IFilterFacetGroup<IMultiGameAtBatEvent> group) {
		return DataFilterStringExpression.Or(group.AllFacets
			.Cast<RangeFilterFacet<double>>()
			.Where(r => !r.IsEmpty)
			.Select(f => DataFilterStringExpression.And(new[] {
				DataFilterStringExpression.Build(
					keyword,
					FormatMin(UpdateFilterMin(f)),
					CompareOptions.GreaterOrEqual),
				DataFilterStringExpression.Build(
					keyword,
					FormatMax(UpdateFilterMax(f)),
					CompareOptions.LessOrEqual)
			})),
			enclose: false);
	}
}
