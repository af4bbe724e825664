/*
 * Builds filter query text as plain strings: comparisons such as "game eq 5" or "game in [3,7]",
 * joined with and, or and group keywords. Combine is the shared joiner and skips null or empty
 * parts, so callers can pass optional clauses; only Or adds outer brackets. The class itself wraps
 * one finished string and converts implicitly to and from string. Its instance combinators are
 * obsolete shims over the static string methods.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Model.DataFilters.Expressions;

public class DataFilterStringExpression : System.Object, IDataFilterExpression
{
    /// <summary>
    /// GamesFilterExpressionConverter returns this shared instance for an empty filter.
    /// </summary>
    public static readonly DataFilterStringExpression Empty = new DataFilterStringExpression(string.Empty);

    internal DataFilterStringExpression(string expression, params object[] args)
    {
        // The text goes through string.Format even with no args, so literal braces must be
        // doubled; "{{" yields "{".
        Expression = string.Format(expression, args);
    }

    public string Expression { get; }

    public static string And(IEnumerable<string> expressions)
    {
        return Combine("and", expressions);
    }

    public static string And(params string[] expressions)
    {
        return Combine("and", expressions);
    }

    public static string Group(IEnumerable<string> expressions)
    {
        return Combine("group", expressions);
    }

    public static string Group(params string[] expressions)
    {
        return Combine("group", expressions);
    }

    /// <summary>
    /// Example: Match("k", "a", "b") gives "match(k, a and b)".
    /// </summary>
    public static string Match(string key, params string[] expressions)
    {
        return $"match({key}, {And(expressions)})";
    }

    public static string Oid(string id)
    {
        return "oid(" + id + ")";
    }

    public static string Or(IEnumerable<string> expressions, bool forceInBrackets = false)
    {
        // forceInBrackets wraps each part unless it already starts with "("; the sequence is
        // enumerated twice, once here and once for the count below.
        var or = Combine("or", expressions, forceInBrackets);
        // Outer brackets are added only when two or more non-empty parts were joined: Or("a", "",
        // "b") gives "(a or b)" while Or("a") gives "a".
        if (expressions.Count(e => !string.IsNullOrEmpty(e)) > 1)
        {
            or = "(" + or + ")";
        }

        return or;
    }

    public static string InBracketsSafe(string expression)
    {
        // Empty text is returned unchanged rather than becoming "()".
        if (!expression.StartsWith("(") && !string.IsNullOrEmpty(expression))
        {
            return "(" + expression + ")";
        }
        return expression;
    }

    internal static string Or(params string[] expressions)
    {
        return Or(expressions, false);
    }

    private static string Combine(string keyword, IEnumerable<string> expressions, bool forceInBrackets = false)
    {
        var andExpr = new System.Text.StringBuilder();

        foreach (var expression in expressions)
        {
            if (string.IsNullOrEmpty(expression))
            {
                continue;
            }

            // The keyword is written only between kept parts, so skipped empties never leave a
            // dangling "and".
            if (andExpr.Length > 0)
            {
                andExpr.Append(" ");
                andExpr.Append(keyword);
                andExpr.Append(" ");
            }

            if (forceInBrackets)
            {
                andExpr.Append(InBracketsSafe(expression));
            }
            else
            {
                andExpr.Append(expression);
            }
        }

        return andExpr.ToString();
    }

    [Obsolete("Use string methods only.")]
    internal DataFilterStringExpression And(DataFilterStringExpression other)
    {
        // Calls the static And, then the implicit string conversion wraps the result.
        return (DataFilterStringExpression)And(new string[] { Expression, other.Expression });
    }

    [Obsolete("Use string methods only.")]
    public DataFilterStringExpression Or(DataFilterStringExpression other)
    {
        return (DataFilterStringExpression)Or(new string[] { Expression, other.Expression });
    }

    public static string Build<T>(string keyword, T value, CompareOptions compareOption = CompareOptions.Equal)
        where T : IEquatable<T>, IComparable<T>
    {
        switch (compareOption)
        {
            case CompareOptions.Equal:
            case CompareOptions.In:
                // In and Nin share the single-value forms of Equal and NotEqual, so one value
                // becomes eq or ne.
                return $"{keyword} eq {value}";
            case CompareOptions.NotEqual:
            case CompareOptions.Nin:
                return $"{keyword} ne {value}";
            case CompareOptions.Greater:
                return $"{keyword} gt {value}";
            case CompareOptions.Less:
                return $"{keyword} lt {value}";
            case CompareOptions.GreaterOrEqual:
                return $"{keyword} gte {value}";
            case CompareOptions.LessOrEqual:
                return $"{keyword} lte {value}";
            default:
                // All has no single-value form and throws here; the list overload sends a single
                // All value to "all [v]" instead.
                throw new NotSupportedException<CompareOptions>(compareOption);
        }
    }

    public static string Build<T>(string keyword, CompareOptions compareOption, params T[] values)
        where T : IEquatable<T>, IComparable<T>
    {
        // Example: Build("game", CompareOptions.Equal, 5) gives "game eq 5"; with 3 and 7 it gives
        // "game in [3,7]"; with no values it gives "".
        switch (values.Length)
        {
            case 0:
                return string.Empty;
            case 1 when compareOption != CompareOptions.All:
                return Build(keyword, values[0], compareOption);
            default:
                switch (compareOption)
                {
                    case CompareOptions.Equal:
                    case CompareOptions.In:
                        return $"{keyword} in [{string.Join(",", values)}]";
                    case CompareOptions.NotEqual:
                    case CompareOptions.Nin:
                        return $"{keyword} nin [{string.Join(",", values)}]";
                    case CompareOptions.All:
                        return $"{keyword} all [{string.Join(",", values)}]";
                    // Ordering comparisons such as Greater throw when given two or more values.
                    default:
                        throw new NotSupportedException<CompareOptions>(compareOption);
                }
        }
    }

    public static string Build<T>(string keyword, params T[] values)
        where T : IEquatable<T>, IComparable<T>
    {
        // Defaults to Equal, so several values produce an in list.
        return Build(keyword, CompareOptions.Equal, values);
    }

    [Obsolete("Use Build method instead.")]
    public static DataFilterStringExpression BuildExpression<T>(string keyword, T[] values, CompareOptions compareOption = CompareOptions.Equal)
        where T : IEquatable<T>, IComparable<T>
    {
        return (DataFilterStringExpression)Build(keyword, compareOption, values);
    }

    [Obsolete("Use Build method instead.")]
    public static DataFilterStringExpression BuildExpression<T>(string keyword, T value, CompareOptions compareOption = CompareOptions.Equal)
        where T : IEquatable<T>, IComparable<T>
    {
        return (DataFilterStringExpression)Build(keyword, value, compareOption);
    }

    public static implicit operator string(DataFilterStringExpression value)
    {
        return value.Expression;
    }

    /// <summary>
    /// The string passes through the formatting constructor, so the same brace-doubling rule
    /// applies.
    /// </summary>
    public static implicit operator DataFilterStringExpression(string value)
    {
        return new DataFilterStringExpression(value);
    }

    public override string ToString() => Expression;
}
