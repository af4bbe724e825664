/*
 * Each method forwards its arguments unchanged to the static builder of DataFilterStringExpression
 * with the same name, adding no checks or logic; the receiver string is the keyword or key of the
 * term.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

/// <summary>
/// Lets a keyword build its own terms, e.g. <c>ExpressionKeywords.Player.Build(id)</c>; each call
/// is the <see cref="DataFilterStringExpression"/> builder of the same shape.
/// </summary>
public static class ExpressionKeywordExtensions
{
    /// <summary>
    /// One value, compared by equality unless another compare option is given.
    /// </summary>
    public static string Build<T>(this string keyword, T value, CompareOptions compareOption = CompareOptions.Equal)
        where T : IEquatable<T>, IComparable<T>
        => DataFilterStringExpression.Build(keyword, value, compareOption);

    /// <summary>
    /// The compare option comes before the values because a params array must be the last
    /// parameter.
    /// </summary>
    public static string Build<T>(this string keyword, CompareOptions compareOption, params T[] values)
        where T : IEquatable<T>, IComparable<T>
        => DataFilterStringExpression.Build(keyword, compareOption, values);

    /// <summary>
    /// Several values with no compare option of its own.
    /// </summary>
    public static string Build<T>(this string keyword, params T[] values)
        where T : IEquatable<T>, IComparable<T>
        => DataFilterStringExpression.Build(keyword, values);

    public static string Match(this string key, params string[] expressions)
        => DataFilterStringExpression.Match(key, expressions);

    public static string InBracketsSafe(this string expression)
        => DataFilterStringExpression.InBracketsSafe(expression);
}
