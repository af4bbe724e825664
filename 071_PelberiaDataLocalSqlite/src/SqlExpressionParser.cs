/*
 * Translates LINQ predicates over a document type into SQLite WHERE clauses that read fields from
 * the JSON doc column with json_extract, together with the parameters those clauses reference.
 * ProcessExpression walks the tree recursively and appends each captured or constant value to a
 * shared list. Each value is named $p plus the list's count at that moment, so names stay unique
 * within one parse. DateTime values are bound as UTC text and compared through datetime() on both
 * sides, and GetMemberAccessPath turns a member chain into the dotted path that index definitions
 * use.
 */
using System.Globalization;
using System.Linq.Expressions;
using System.Text;

namespace Pelberia.Data.Local.Sqlite;

/// <summary>
/// Holds one entry per execution of a statement; each entry is the full set of name/value pairs for
/// that run.
/// </summary>
public class CommandParamsBatch : List<CommandParam[]>
{

}

public record CommandParam(string Name, object? Value);

public static class SqlExpressionParser
{
    /// <summary>
    /// A null expression yields an empty predicate and no parameters, which ExecuteQuery treats as
    /// selecting all rows. Example: x =&gt; x.Age &gt; 3 gives "json_extract(doc, '$.Age') &gt;
    /// $p0" with $p0 = 3, since the field adds no parameter and the constant takes count 0.
    /// </summary>
    public static (string, CommandParam[]) ParseIntoSql<T>(this Expression<Func<T, bool>>? expression)
    {
        List<CommandParam> parameters = [];

        if (expression == null)
            return ("", []);

        try
        {
            var sqlQuery = ProcessExpression(expression.Body, parameters);
            return (sqlQuery, parameters.ToArray());
        }
        catch (Exception e)
        {
            // Logs the node that failed, then rethrows the original exception unchanged.
            Logger.Error(e, $"SqlExpressionParser failed to parse expression: {DescribeExpression(expression.Body)}");
            throw;
        }
    }

    public static string ProcessExpression(Expression expr, List<CommandParam> parameters)
    {
        switch (expr)
        {
            // Instance string methods become SQL string functions: Contains uses instr, and
            // StartsWith compares a prefix as long as the value. EndsWith treats an empty suffix
            // as always matching, because substr with a start of zero would return the whole
            // string rather than an empty one.
            case MethodCallExpression { Method.DeclaringType: not null } methodCallExpression
                when methodCallExpression.Method.DeclaringType == typeof(string):
                {
                    var member = ProcessExpression(methodCallExpression.Object!, parameters);
                    var value = ProcessExpression(methodCallExpression.Arguments[0], parameters);
                    return methodCallExpression.Method.Name switch
                    {
                        "Contains" => $"instr({member}, {value}) > 0",
                        "StartsWith" => $"substr({member}, 1, length({value})) = {value}",
                        "EndsWith" => $"({value} = '' OR substr({member}, -length({value})) = {value})",
                        _ => throw new NotSupportedException($"Method {methodCallExpression.Method.Name} not supported")
                    };
                }
            // Static Contains(collection, value), as from Enumerable.Contains or MemoryExtensions,
            // becomes an IN list. The collection is evaluated in memory now and each item is bound
            // as its own parameter. Example: ids.Contains(x.Id) with two ids gives
            // json_extract(doc, '$.Id') IN ($p0, $p1).
            case MethodCallExpression { Method: { Name: "Contains" } method } methodCallExpression
                when methodCallExpression.Arguments.Count == 2:
                {
                    var collectionExpression = methodCallExpression.Arguments[0];
                    var valueExpression = methodCallExpression.Arguments[1];
                    // An array's Contains is compiled as MemoryExtensions.Contains over the array made a span: the array is the collection.
                    if (collectionExpression is MethodCallExpression { Method.Name: "op_Implicit", Arguments.Count: 1 } toSpan)
                        collectionExpression = toSpan.Arguments[0];

                    var collectionValue = EvaluateValue(collectionExpression);
                    if (collectionValue is System.Collections.IEnumerable enumerable)
                    {
                        var processedValue = ProcessExpression(valueExpression, parameters);
                        List<string> paramNames = [];
                        
                        // Item names are numbered from the current list count, after any
                        // parameters the value side has already added.
                        foreach (var item in enumerable)
                        {
                            var itemParamName = $"$p{parameters.Count}";
                            AddParameter(parameters, itemParamName, item);
                            paramNames.Add(itemParamName);
                        }

                        if (paramNames.Count == 0)
                            return "0"; // Empty collection, nothing contains this value. Using 0 instead of 1 because 1 is TRUE, and 0 is FALSE
                        
                        return $"{processedValue} IN ({string.Join(", ", paramNames)})";
                    }

                    throw new NotSupportedException("Collection in Contains is not enumerable");
                }
            case MethodCallExpression method:
                throw new NotSupportedException($"Method {method.Method.Name} not supported");
            case UnaryExpression { NodeType: ExpressionType.Not } unaryExpression:
                {
                    var operand = ProcessExpression(unaryExpression.Operand, parameters);
                    return $"(NOT {operand})";
                }
            // Conversions such as nullable lifting or enum-to-number are dropped, and SQLite
            // compares the stored JSON value directly.
            case UnaryExpression { NodeType: ExpressionType.Convert } unaryExpression:
                return ProcessExpression(unaryExpression.Operand, parameters);
            // Equality uses IS so that comparing with null matches a null or missing JSON field,
            // where = NULL would never be true. Node types not listed below, NotEqual among them,
            // throw NotSupportedException.
            case BinaryExpression binaryExpression:
                {
                    var left = ProcessExpression(binaryExpression.Left, parameters);
                    var right = ProcessExpression(binaryExpression.Right, parameters);
                    // Example: x.Created > cutoff gives a right side of datetime($p0), so the left
                    // becomes datetime(json_extract(doc, '$.Created')) and both sides compare in
                    // the same normalised form.
                    EnsureMatchingDateTimeWrapping(ref left, ref right);

                    return binaryExpression.NodeType switch
                    {
                        ExpressionType.Equal => $"{left} IS {right}",
                        ExpressionType.GreaterThan => $"{left} > {right}",
                        ExpressionType.GreaterThanOrEqual => $"{left} >= {right}",
                        ExpressionType.LessThanOrEqual => $"{left} <= {right}",
                        ExpressionType.LessThan => $"{left} < {right}",
                        ExpressionType.AndAlso => $"({left} AND {right})",
                        ExpressionType.OrElse => $"({left} OR {right})",
                        _ => throw new NotSupportedException(binaryExpression.NodeType.ToString())
                    };
                }
            // A chain rooted at the lambda parameter is a document field. Anything else, such as a
            // captured local or a static member, is evaluated now and bound as a parameter.
            case MemberExpression memberExpression:
                {
                    // Example: x.Asset.User becomes json_extract(doc, '$.Asset.User').
                    if (TryGetMemberAccessPath(memberExpression, out var path))
                        return "json_extract(doc, '$." + path + "')";

                    var paramName = $"$p{parameters.Count}";
                    var value = EvaluateValue(memberExpression);
                    AddParameter(parameters, paramName, value);
                    return WrapDateTimeParameter(value, paramName);
                }
            case ConstantExpression constantExpression:
                {
                    var paramName = $"$p{parameters.Count}";
                    AddParameter(parameters, paramName, constantExpression.Value);
                    return WrapDateTimeParameter(constantExpression.Value, paramName);
                }
            default:
                throw new NotSupportedException(expr.GetType().Name);
        }
    }

    /// <summary>
    /// A DateTime is converted to UTC and written with the yyyy-MM-ddTHH:mm:ss.fffZ pattern;
    /// ToUniversalTime treats Unspecified kind as local time.
    /// </summary>
    private static void AddParameter(List<CommandParam> parameters, string paramName, object? value)
    {
        if (value is DateTime dateTime)
        {
            value = dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        // SQLite's parameters take DBNull for NULL; a null value is "not set" and fails the command.
        parameters.Add(new CommandParam(paramName, value ?? DBNull.Value));
    }

    /// <summary>
    /// Only a DateTime value is wrapped in datetime(); for any other value the parameter name is
    /// returned as is.
    /// </summary>
    private static string WrapDateTimeParameter(object? value, string paramName)
    {
        return value is DateTime ? $"datetime({paramName})" : paramName;
    }

    /// <summary>
    /// Wraps whichever side lacks a datetime( prefix when exactly one side has it; when both or
    /// neither have it, the strings stay unchanged. The check is purely textual.
    /// </summary>
    private static void EnsureMatchingDateTimeWrapping(ref string left, ref string right)
    {
        var leftIsWrapped = left.StartsWith("datetime(", StringComparison.Ordinal);
        var rightIsWrapped = right.StartsWith("datetime(", StringComparison.Ordinal);

        if (leftIsWrapped == rightIsWrapped)
            return;

        if (!leftIsWrapped)
            left = $"datetime({left})";
        else
            right = $"datetime({right})";
    }

    /// <summary>
    /// Compiles and runs the subexpression to read its current value, for example a captured
    /// variable. Boxing to object lets value types fit Func&lt;object?&gt;, and Compile(true)
    /// prefers interpretation over generating code.
    /// </summary>
    private static object? EvaluateValue(Expression expression)
    {
        var normalized = UnwrapConvert(expression);
        var boxed = Expression.Convert(normalized, typeof(object));
        var lambda = Expression.Lambda<Func<object?>>(boxed);
        return lambda.Compile(true).Invoke();
    }

    private static string DescribeExpression(Expression expression)
    {
        return $"NodeType={expression.NodeType}, Type={expression.Type}, Expression={expression}";
    }

    /// <summary>
    /// Walks the same way as TryGetMemberAccessPath, but throws when the body is not a member chain
    /// on the lambda parameter, because an index definition cannot be skipped. Example: x =&gt;
    /// (object)x.Asset.User gives "Asset.User", since conversions are stripped at every link.
    /// </summary>
    internal static string GetMemberAccessPath(this Expression expression)
    {
        expression = UnwrapConvert(expression);

        // The walk goes from the innermost member outward, and the stack reverses that order so
        // the join yields outermost-first names.
        Stack<string> parts = new();
        while (expression is MemberExpression memberExpression)
        {
            parts.Push(memberExpression.Member.Name);
            expression = UnwrapConvert(memberExpression.Expression);
        }

        if (parts.Count == 0 || expression is not ParameterExpression)
            throw new InvalidOperationException("Index definition must be a member expression path, e.g. x => x.Asset.User.");

        return string.Join('.', parts);
    }

    /// <summary>
    /// Strips any depth of Convert or ConvertChecked nodes. A null input, as from a static member
    /// with no target, is returned as null and ends the caller's walk.
    /// </summary>
    private static Expression UnwrapConvert(Expression expression)
    {
        while (expression is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } unaryExpression)
            expression = unaryExpression.Operand;

        return expression;
    }

    private static bool TryGetMemberAccessPath(Expression expression, out string path)
    {
        expression = UnwrapConvert(expression);

        Stack<string> parts = new();
        while (expression is MemberExpression memberExpression)
        {
            parts.Push(memberExpression.Member.Name);
            expression = UnwrapConvert(memberExpression.Expression);
        }

        // A chain that ends anywhere other than the lambda parameter, such as a closure field or a
        // static member, is not a document path.
        if (parts.Count > 0 && expression is ParameterExpression)
        {
            path = string.Join('.', parts);
            return true;
        }

        path = string.Empty;
        return false;
    }
}
