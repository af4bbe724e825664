using System;
using System.Linq.Expressions;
using System.Text;

namespace Pelberia.Client;

/// <summary>
/// Utility to resolve a lambda property chain into a dot-separated path string.
/// </summary>
public static class PropertyPathResolver
{
    /// <summary>
    /// Walks a member expression tree and joins property names with dots.
    /// </summary>
    /// <typeparam name="T">Root model type.</typeparam>
    /// <typeparam name="P">Value type.</typeparam>
    /// <param name="source">Root object instance (currently unused).</param>
    /// <param name="expr">Lambda expression pointing to the property.</param>
    /// <returns>Dot-separated property path.</returns>
    public static string GetPath<T, P>(T source, Expression<Func<T, P>> expr)
    {
        MemberExpression me;
        switch (expr.Body.NodeType)
        {
            case ExpressionType.Convert:
            case ExpressionType.ConvertChecked:
                var ue = expr.Body as UnaryExpression;
                // Boxing a value-type property to object wraps the member access in Convert;
                // unwrapping here keeps paths like x => (object)x.Id working.
                me = ((ue != null) ? ue.Operand : null) as MemberExpression;
                break;
            default:
                me = expr.Body as MemberExpression;
                break;
        }

        var sb = new StringBuilder();
        while (me != null)
        {
            var propertyName = me.Member.Name;
            var propertyType = me.Type;

            // Walking runs from the leaf back to the root, so each name is prepended: x =>
            // x.Address.City gives "City", then "Address.City".
            sb.Insert(0, sb.Length == 0 ? propertyName : propertyName + ".");
            // Every segment is also written to standard output on each call.
            Console.WriteLine($"{propertyName}: {propertyType}");
            // The walk stops at the lambda parameter or any non-member node such as a method call,
            // and an unrecognised body yields an empty string.
            me = me.Expression as MemberExpression;
        }

        return sb.ToString();
    }
}
