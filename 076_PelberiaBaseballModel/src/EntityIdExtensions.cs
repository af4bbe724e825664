/*
 * Converts an EntityId to a string by passing its Id to DataFilterStringExpression.Oid.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
namespace Pelberia.Baseball.Model
{
    using DataFilters.Expressions;

    public static class EntityIdExtensions
    {
        public static string ToId(this EntityId id)
            => DataFilterStringExpression.Oid(id.Id);
    }
}
