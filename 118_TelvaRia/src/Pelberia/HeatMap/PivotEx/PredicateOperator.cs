/*
 * Operators for predicates: ordering, equality, and prefix, suffix or containment tests.
 */
namespace Pelberia.HeatMap.PivotEx;

public enum PredicateOperator
{
	LessThan,
	GreaterThan,
	LessThanOrEqual,
	GreaterThanOrEqual,
	Equals,
	NotEquals,
	StartsWith,
	NotStartsWith,
	EndsWith,
	Contains
}
