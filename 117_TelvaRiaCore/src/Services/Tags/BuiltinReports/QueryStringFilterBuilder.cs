/*
 * Builds a QueryStringFilter from clauses accumulated in one StringBuilder. Each With method
 * appends the joining operator when the buffer already holds text, then appends "keyword operator
 * value". Enum values are written as their numeric underlying value, and collections as a
 * bracketed comma list. Build wraps the buffer in parentheses without clearing it, so later calls
 * extend the same expression, and an unused builder yields "()".
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Generic;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class QueryStringFilterBuilder
{
    private readonly string _expressionOperator;
    private readonly StringBuilder _queryStringBuilder = new StringBuilder();

    public QueryStringFilterBuilder(string expressionOperator = "and")
    {
        // Padding lets the separator sit directly between clauses, e.g. "or" becomes " or ".
        _expressionOperator = $" {expressionOperator} ";
    }

    public IFilter Build()
    {
        // Example: WithEqual("a", true) then WithIn("b", E.X, E.Y), with E int-backed, X = 1 and Y
        // = 3, builds "(a eq True and b in [1,3])"; bool.ToString gives "True".
        return new QueryStringFilter($"({_queryStringBuilder})");
    }

    public QueryStringFilterBuilder WithEqual<T>(string expressionKeyword, T expressionValue)
        where T : Enum
    {
        return WithEnumValue(expressionKeyword, "eq", expressionValue);
    }

    /// <summary>
    /// The operator comes from the caller and the value is formatted by its ToString through
    /// interpolation, so an enum passed here appears by name rather than by number.
    /// </summary>
    public QueryStringFilterBuilder WithEqual<T>(string expressionKeyword, string @operator, T expressionValue)
    {
        return With(expressionKeyword, @operator, expressionValue);
    }

    public QueryStringFilterBuilder WithEqual(string expressionKeyword, bool value)
    {
        return With(expressionKeyword, "eq", value);
    }

    public QueryStringFilterBuilder WithNotEqual<T>(string expressionKeyword, T expressionValue)
        where T : Enum
    {
        return WithEnumValue(expressionKeyword, "ne", expressionValue);
    }

    public QueryStringFilterBuilder WithIn<T>(string expressionKeyword, params T[] expressionValues)
        where T : Enum
    {
        return WithCollection(expressionKeyword, "in", expressionValues);
    }


    public QueryStringFilterBuilder WithNotIn<T>(string expressionKeyword, params T[] expressionValues)
        where T : Enum
    {
        return WithCollection(expressionKeyword, "nin", expressionValues);
    }

    private QueryStringFilterBuilder WithCollection<T>(string expressionKeyword, string @operator, params T[] expressionValues)
        where T : Enum
    {
        // The separator is skipped only when the buffer is empty. It is appended before the type
        // checks, so it stays in the buffer even if this method then throws.
        if (HasMultipleExpressions())
        {
            WithExpressionOperator();
        }

        // All values share the enum type T, so either all convert or none do; the sequence is lazy
        // and is enumerated twice, by Any and by string.Join.
        var intValues = TryGetValues<T, int>(expressionValues);
        if (intValues.Any())
        {
            _queryStringBuilder.Append($"{expressionKeyword} {@operator} [{string.Join(",", intValues)}]");
            return this;
        }

        var byteValues = TryGetValues<T, byte>(expressionValues);
        if (byteValues.Any())
        {
            _queryStringBuilder.Append($"{expressionKeyword} {@operator} [{string.Join(",", byteValues)}]");
            return this;
        }

        // Reached for enums backed by types other than int or byte; with an empty array, indexing
        // [0] throws IndexOutOfRangeException here instead.
        throw new InvalidOperationException($"Enum of type {expressionValues[0].GetType()} is not supported");
    }

    private QueryStringFilterBuilder With(string expressionKeyword, string @operator, bool value)
    {
        if (HasMultipleExpressions())
        {
            WithExpressionOperator();
        }

        _queryStringBuilder.Append($"{expressionKeyword} {@operator} {value.ToString()}");

        return this;
    }

    private QueryStringFilterBuilder With<T>(string expressionKeyword, string @operator, T value)
    {
        if (HasMultipleExpressions())
        {
            WithExpressionOperator();
        }

        _queryStringBuilder.Append($"{expressionKeyword} {@operator} {value}");

        return this;
    }

    private QueryStringFilterBuilder WithEnumValue<T>(string expressionKeyword, string @operator, T expressionValue)
        where T : Enum
    {
        if (HasMultipleExpressions())
        {
            WithExpressionOperator();
        }

        // An int-backed enum takes this branch and a byte-backed one the next; e.g. a byte member
        // with value 4 in WithNotEqual gives "k ne 4".
        if (TryGetValue<T, int>(expressionValue, out var intValue))
        {
            _queryStringBuilder.Append($"{expressionKeyword} {@operator} {intValue}");
            return this;
        }

        if (TryGetValue<T, byte>(expressionValue, out var @byte))
        {
            _queryStringBuilder.Append($"{expressionKeyword} {@operator} {@byte}");
            return this;
        }

        throw new InvalidOperationException($"Enum of type {expressionValue.GetType()} is not supported");
    }

    private void WithExpressionOperator()
    {
        _queryStringBuilder.Append(_expressionOperator);
    }

    private bool HasMultipleExpressions()
    {
        return _queryStringBuilder.Length > 0;
    }

    private IEnumerable<TOut> TryGetValues<TIn, TOut>(IEnumerable<TIn> expressionValues)
        where TIn : Enum
    {
        foreach (TIn enumValue in expressionValues)
        {
            if (TryGetValue<TIn, TOut>(enumValue, out TOut enumCastedValue))
            {
                yield return enumCastedValue;
            }
        }
    }

    private bool TryGetValue<TIn, TOut>(TIn expressionValue, out TOut result)
        where TIn : Enum
    {
        result = default;

        object enumValue = expressionValue;

        // IsAssignableFrom applies no numeric widening here, so a byte-backed enum fails the int
        // check and passes only the byte one.
        if (!typeof(TOut).IsAssignableFrom(Enum.GetUnderlyingType(typeof(TIn))))
        {
            return false;
        }

        // The runtime allows unboxing a boxed enum to its own underlying type, which the check
        // above guarantees.
        result = (TOut)enumValue;

        return true;
    }
}
