using System.Globalization;
using System.Text;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

/// <summary>
/// Wraps a filter string and provides static helpers that join clauses; most helpers return plain
/// strings, and the implicit conversions let either form be passed.
/// </summary>
public sealed class DataFilterStringExpression : IDataFilterExpression
{
    /// <summary>
    /// Represents an empty DataFilter expression. This field is read-only and cannot be modified.
    /// </summary>
    /// <remarks>This value is typically used as a placeholder or default when no filter expression is
    /// present.</remarks>
    public static readonly DataFilterStringExpression Empty = new(string.Empty);

    /// <summary>
    /// The text goes through string.Format only when args are given, so a literal '{' or '}' in an
    /// expression string without args is kept as is.
    /// </summary>
    internal DataFilterStringExpression(string expression, params object[] args) => Expression = args is { Length: > 0 } ? string.Format(expression, args) : expression;

    /// <summary>
    /// Gets the expression associated with the current instance.
    /// </summary>
    public string Expression { get; }

    /// <summary>
    /// Combines a sequence of logical expressions using the AND operator.
    /// </summary>
    /// <remarks>Empty or <see langword="null"/> expressions are skipped. If no non-empty expressions are
    /// provided, the result is an empty string.</remarks>
    /// <param name="expressions">A sequence of string representations of logical expressions to be combined with the AND operator.</param>
    /// <returns>A string representing the result of combining all input expressions with the AND operator.</returns>
    public static string And(IEnumerable<string> expressions) => Combine("and", expressions);

    /// <summary>
    /// Combines the specified string expressions using a logical AND operator.
    /// </summary>
    /// <remarks>Empty or <see langword="null"/> expressions are skipped. If no non-empty expressions are
    /// provided, the result is an empty string.</remarks>
    /// <param name="expressions">An array of string expressions to be combined with the AND operator. Must not be null.</param>
    /// <returns>A string representing the result of combining all input expressions with the AND operator.</returns>
    public static string And(params string[] expressions) => Combine("and", expressions);

    /// <summary>
    /// Combines the specified string expressions using the group keyword.
    /// </summary>
    /// <remarks>Empty or <see langword="null"/> expressions are skipped.</remarks>
    /// <param name="expressions">A collection of string expressions to be combined with the group keyword. Must not be null.</param>
    /// <returns>A string containing the input expressions separated by the group keyword.</returns>
    public static string Group(IEnumerable<string> expressions) => Combine("group", expressions);

    /// <summary>
    /// Combines the specified string expressions using the group keyword.
    /// </summary>
    /// <remarks>Empty or <see langword="null"/> expressions are skipped. If no non-empty expressions are
    /// provided, the result is an empty string.</remarks>
    /// <param name="expressions">An array of string expressions to be combined with the group keyword. Must not be null.</param>
    /// <returns>A string containing the input expressions separated by the group keyword.</returns>
    public static string Group(params string[] expressions) => Combine("group", expressions);

    /// <summary>
    /// Combines the specified filter and group expressions into a single grouped expression string.
    /// </summary>
    /// <param name="filter">The filter expression to apply to the data set. Specifies the criteria for selecting records.</param>
    /// <param name="group">The group expression that defines how the filtered records are grouped.</param>
    /// <returns>A string representing the combined filter and group expression, suitable for use in aggregation or grouping
    /// queries.</returns>
    public static string GroupBy(string filter, string group) =>
        string.Join(" ", [filter, "group", group]);

    /// <summary>
    /// Creates an expression that matches a specified key against the conjunction of the provided string expressions.
    /// </summary>
    /// <remarks>The method combines the provided expressions using a logical AND operator. This expression
    /// can be used to build dynamic queries or filters based on multiple string conditions.</remarks>
    /// <param name="key">The key to match in the expression.</param>
    /// <param name="expressions">An array of string expressions to be combined using the AND operator.</param>
    /// <returns>A string representing the matched expression.</returns>
    public static string Match(string key, params string[] expressions) => $"match({key}, {And(expressions)})";

    /// <summary>
    /// Generates an expression that matches records by their unique object identifier (oid).
    /// </summary>
    /// <remarks>The generated expression is intended for use in data filtering scenarios where queries or
    /// commands reference records by their unique identifiers. The returned expression does not perform any validation
    /// on the format of the provided identifier.</remarks>
    /// <param name="id">The unique identifier to embed in the expression. Must be a non-null, non-empty string representing a valid object
    /// identifier.</param>
    /// <returns>A string containing an expression that matches the specified object identifier.</returns>
    public static string Oid(string id) => $"oid({id})";

    /// <summary>
    /// Combines the specified logical expressions using the OR operator.
    /// </summary>
    /// <remarks>If multiple expressions are provided, the result is fully parenthesized to preserve
    /// logical grouping. Useful for constructing complex logical conditions from multiple string
    /// expressions.</remarks>
    /// <param name="expressions">A collection of string expressions to be combined with the OR operator. Must not be null.</param>
    /// <param name="forceInBrackets">true to enclose each expression in parentheses; otherwise, false.</param>
    /// <param name="enclose">false leaves out the outer parentheses, for a caller whose own syntax already encloses the result.</param>
    /// <returns>A string representing the OR combination of the input expressions.</returns>
    public static string Or(IEnumerable<string> expressions, bool forceInBrackets = false, bool enclose = true)
    {
        // forceInBrackets wraps each part; the outer brackets below are added whenever more than
        // one part is non-empty, e.g. ["a","b"] gives "(a or b)" and ["a",""] gives "a".
        var result = Combine("or", expressions, forceInBrackets);

        // Counts the sequence a second time, so a lazily built sequence is enumerated twice;
        // arrays are passed by the callers shown.
        if (enclose && expressions.Count(e => !string.IsNullOrEmpty(e)) > 1)
        {
            result = $"({result})";
        }

        return result;
    }

    /// <summary>
    /// Encloses the specified expression in parentheses if it is not already enclosed and is not null or empty.
    /// </summary>
    /// <remarks>If the expression is already enclosed in parentheses or is null or empty, the method returns
    /// it unchanged. This helper is useful for constructing filter expressions where correct grouping is required but
    /// should not be duplicated.</remarks>
    /// <param name="expression">The expression to evaluate for enclosure. If the expression does not begin with '(' and is not null or empty,
    /// it will be wrapped in parentheses.</param>
    /// <returns>A string containing the expression, enclosed in parentheses if necessary; otherwise, the original expression is
    /// returned.</returns>
    public static string InBracketsSafe(string expression)
    {
        // The test only looks at the first character, so "(a) or (b)" counts as already bracketed
        // and is left as is.
        if (!string.IsNullOrEmpty(expression) && !expression.StartsWith('('))
        {
            return '(' + expression + ')';
        }

        return expression;
    }

    /// <summary>
    /// Creates an expression that evaluates to true if at least one of the provided expressions is true.
    /// </summary>
    /// <remarks>If multiple expressions are provided, the resulting expression is fully parenthesized to
    /// preserve logical grouping, ensuring correct evaluation when combined with other expressions.</remarks>
    /// <param name="expressions">A sequence of string expressions to be combined using the OR operator. Must not be null.</param>
    /// <returns>A string representing the combined expression using the OR operator.</returns>
    public static string Or(params string[] expressions) => Or(expressions, false);


    /// <summary>
    /// Combines a sequence of string expressions using the specified logical keyword, optionally enclosing each
    /// expression in brackets.
    /// </summary>
    /// <remarks>Empty or <see langword="null"/> expressions are skipped and do not appear in the output.
    /// This method is useful for constructing logical query filters or conditional statements where expressions must be
    /// separated by logical operators.</remarks>
    /// <param name="keyword">The logical keyword to use between expressions, such as "AND" or "OR". Cannot be <see langword="null"/> or empty.</param>
    /// <param name="expressions">The sequence of expressions to combine. Expressions that are <see langword="null"/> or empty are ignored.</param>
    /// <param name="forceInBrackets">true to enclose each expression in brackets; otherwise, false. Brackets help ensure correct grouping of
    /// logical operations.</param>
    /// <returns>A string containing the combined expressions separated by the specified keyword, with optional brackets if
    /// requested.</returns>
    private static string Combine(string keyword, IEnumerable<string> expressions, bool forceInBrackets = false)
    {
        var result = new StringBuilder();

        foreach (var expression in expressions)
        {
            if (string.IsNullOrEmpty(expression))
            {
                continue;
            }

            // The keyword is written only between kept parts, so skipped empty entries never leave
            // a dangling "and" or "or".
            if (result.Length > 0)
            {
                result.Append(' ');
                result.Append(keyword);
                result.Append(' ');
            }

            if (forceInBrackets)
            {
                result.Append(InBracketsSafe(expression));
            }
            else
            {
                result.Append(expression);
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Returns a new expression that combines this expression and the specified expression using a logical AND
    /// operation.
    /// </summary>
    /// <remarks>Use this method to build composite expressions programmatically rather than constructing
    /// filter strings directly.</remarks>
    /// <param name="other">The expression to combine with this expression using a logical AND.</param>
    /// <returns>A string result that represents the logical AND of this expression and the specified expression.</returns>
    [Obsolete("Use string methods only.")]
    internal DataFilterStringExpression And(DataFilterStringExpression other) =>
        And(Expression, other.Expression);

    /// <summary>
    /// Returns a new expression that represents the logical OR of this expression and the specified expression.
    /// </summary>
    /// <remarks>Use this method to build composite expressions programmatically rather than constructing
    /// filter strings directly.</remarks>
    /// <param name="other">The expression to combine with this expression using a logical OR operation. Cannot be null.</param>
    /// <returns>A string result that represents the logical OR of this expression and the specified expression.</returns>
    [Obsolete("Use string methods only.")]
    public DataFilterStringExpression Or(DataFilterStringExpression other) =>
        Or(Expression, other.Expression);

    #region Builds

    /// <summary>
    /// Builds a filter expression string for the specified field, comparison operator, and value.
    /// </summary>
    /// <param name="keyword">The name of the field to be compared in the filter expression. Cannot be null or empty.</param>
    /// <param name="value">The value to use in the comparison. Must implement <see cref="IEquatable{T}"/> and <see cref="IComparable{T}"/>.</param>
    /// <param name="compareOption">The comparison operator to apply to the field and value. Defaults to <see cref="CompareOptions.Equal"/>.</param>
    /// <returns>A string representing the filter expression.</returns>
    public static string Build<T>(string keyword, T value, CompareOptions compareOption = CompareOptions.Equal)
        where T : IEquatable<T>, IComparable<T> =>
        compareOption switch
        {
            // With one value, In maps to "eq" and Nin to "ne", matching what the array overload
            // gives for single-element arrays.
            CompareOptions.Equal or CompareOptions.In => string.Create(CultureInfo.InvariantCulture, $"{keyword} eq {value}"),
            CompareOptions.NotEqual or CompareOptions.Nin => string.Create(CultureInfo.InvariantCulture, $"{keyword} ne {value}"),
            CompareOptions.Greater => string.Create(CultureInfo.InvariantCulture, $"{keyword} gt {value}"),
            CompareOptions.Less => string.Create(CultureInfo.InvariantCulture, $"{keyword} lt {value}"),
            CompareOptions.GreaterOrEqual => string.Create(CultureInfo.InvariantCulture, $"{keyword} gte {value}"),
            CompareOptions.LessOrEqual => string.Create(CultureInfo.InvariantCulture, $"{keyword} lte {value}"),
            CompareOptions.All => string.Create(CultureInfo.InvariantCulture, $"{keyword} all [{value}]"),
            _ => throw new NotSupportedException<CompareOptions>(compareOption)
        };

    /// <summary>
    /// Creates a filter expression string for the specified field using the provided comparison operator and values.
    /// </summary>
    /// <remarks>If the values array is empty, the method returns an empty string. If only one value is
    /// provided, the method delegates to the single-value overload. When multiple values are provided, comparison
    /// operators <see cref="CompareOptions.Equal"/> and <see cref="CompareOptions.In"/> generate an "in" expression,
    /// while <see cref="CompareOptions.NotEqual"/> and <see cref="CompareOptions.Nin"/> generate a "nin" expression. The
    /// <see cref="CompareOptions.All"/> operator generates an "all" expression.</remarks>
    /// <param name="keyword">The name of the field to be used in the filter expression. Cannot be null or empty.</param>
    /// <param name="compareOption">The comparison operator to apply to the values. Determines the type of filter expression to generate.</param>
    /// <param name="values">An array of values to use in the filter expression. Must not be null.</param>
    /// <returns>A string containing the generated filter expression. Returns an empty string if the values array is empty.</returns>
    public static string Build<T>(string keyword, CompareOptions compareOption, params T[] values)
        where T : IEquatable<T>, IComparable<T>
    {
        // A single value goes to the scalar overload, which gives an "all" expression for All too.
        return values.Length switch
        {
            0 => string.Empty,
            1 => Build(keyword, values[0], compareOption),
            _ => compareOption switch
            {
                CompareOptions.Equal or CompareOptions.In => $"{keyword} in [{JoinInvariant(values)}]",
                CompareOptions.NotEqual or CompareOptions.Nin => $"{keyword} nin [{JoinInvariant(values)}]",
                CompareOptions.All => $"{keyword} all [{JoinInvariant(values)}]",
                _ => throw new NotSupportedException<CompareOptions>(compareOption)
            },
        };
    }

    /// <summary>
    /// Builds a filter expression string for the specified field and set of values.
    /// </summary>
    /// <remarks>This method is typically used to generate database or API filter clauses for equality
    /// checks against a set of values.</remarks>
    /// <param name="keyword">The name of the field or property to be filtered. Cannot be null or empty.</param>
    /// <param name="values">One or more values to filter the specified field by. Each value is evaluated for equality.</param>
    /// <returns>A string containing the constructed filter expression for use in queries or filter operations.</returns>
    public static string Build<T>(string keyword, params T[] values)
        where T : IEquatable<T>, IComparable<T> =>
        Build(keyword, CompareOptions.Equal, values);

    private static string JoinInvariant<T>(T[] values) =>
        string.Join(",", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));

    /// <summary>
    /// Builds a filter expression string that compares the specified keyword to null using the given operator.
    /// </summary>
    /// <param name="keyword">The keyword or field name to compare against null. Cannot be null.</param>
    /// <param name="op">The comparison operator to use, such as "eq" for equality. Defaults to "eq".</param>
    /// <returns>A string containing the constructed filter expression that checks whether the keyword is null using the specified
    /// operator.</returns>
    public static string Null(string keyword, string op = "eq") => $"{keyword} {op} <null>";

    /// <summary>
    /// Creates a filter expression by applying the specified comparison operation to multiple values.
    /// </summary>
    /// <remarks>This method is useful for constructing dynamic filter expressions in query-building
    /// scenarios, such as building LINQ predicates or custom search filters.</remarks>
    /// <typeparam name="T">The type of the values to compare. Must implement IEquatable<T> and IComparable<T>.</typeparam>
    /// <param name="keyword">The keyword or field name to use in the filter expression. Cannot be null or empty.</param>
    /// <param name="values">An array of values to compare against. At least one value must be specified.</param>
    /// <param name="compareOption">The comparison operator to apply when constructing the filter expression.</param>
    /// <returns>A DataFilterStringExpression representing the constructed filter based on the specified values and comparison
    /// operator.</returns>
    [Obsolete("Use Build method instead.")]
    public static DataFilterStringExpression BuildExpression<T>(
        string keyword, T[] values, CompareOptions compareOption = CompareOptions.Equal)
        where T : IEquatable<T>, IComparable<T> =>
        Build(keyword, compareOption, values);


    /// <summary>
    /// Creates a filter expression based on the specified number or value and comparison operator.
    /// </summary>
    /// <remarks>Use this method to build dynamic filter expressions for queries or APIs that support
    /// comparison-based filtering on numeric or comparable values.</remarks>
    /// <typeparam name="T">The type of value to use in the filter expression. Must implement IEquatable<T> and IComparable<T>.</typeparam>
    /// <param name="keyword">The name of the field or property to apply the filter to. Cannot be null or empty.</param>
    /// <param name="value">The value to compare against.</param>
    /// <param name="compareOption">The comparison operator to use in the filter expression. Defaults to CompareOptions.Equal.</param>
    /// <returns>A DataFilterStringExpression representing the filter for the specified value and comparison operator.</returns>
    [Obsolete("Use Build method instead.")]
    public static DataFilterStringExpression BuildExpression<T>(
        string keyword, T value, CompareOptions compareOption = CompareOptions.Equal)
        where T : IEquatable<T>, IComparable<T> =>
        Build(keyword, value, compareOption);

    #endregion

    /// <summary>
    /// Defines an implicit conversion from a <see cref="DataFilterStringExpression"/> to its underlying string
    /// expression.
    /// </summary>
    /// <param name="value">The <see cref="DataFilterStringExpression"/> instance to convert to a string.</param>
    /// <returns>A string representing the filter expression contained in the specified
    /// <see cref="DataFilterStringExpression"/>.</returns>
    public static implicit operator string(DataFilterStringExpression value) => value.Expression;

    /// <summary>
    /// Defines an implicit conversion from a string to a DataFilterStringExpression object.
    /// </summary>
    /// <remarks>This conversion enables direct assignment of string literals to variables or parameters of
    /// type <see cref="DataFilterStringExpression"/>, facilitating concise and readable code when working with filter
    /// strings.</remarks>
    /// <param name="value">The string value to convert to a <see cref="DataFilterStringExpression"/>. Cannot be null.</param>
    /// <returns>A new instance of <see cref="DataFilterStringExpression"/> initialized with the specified string value.</returns>
    public static implicit operator DataFilterStringExpression(string value) => new(value);

    /// <summary>
    /// Returns the underlying expression as a string representation.
    /// </summary>
    /// <returns>A string that represents the current expression.</returns>
    public override string ToString() => Expression;
}
