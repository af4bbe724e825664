using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.CustomerTag;

/// <summary>
/// This class converts Multiply tags filter to Odata string expression.
/// Multiplay tags filter contains any number of one tag filters with any possessionsIDs
/// </summary>
public sealed class CustomerTagExpressionConverter : DataFilterExpressionConverter<CustomerTag, DataFilterStringExpression>
{
    public override DataFilterStringExpression GetExpression(CustomerTag tag)
    {
        ModelContract.RequiresArgumentNotNull(tag != null, nameof(tag));


        // An empty list becomes [0] so the "in" clause stays valid; this assumes 0 is never a real
        // possession id, so no possession matches.
        var possessions    = tag.Possessions.Any() ? tag.Possessions : new uint[] { 0 };
        var possessionsStr = string.Join(", ", possessions);
        var teamIid        = Context.UserTeamIid;
        // Restricts the match to the tagging users when any are set; with null or none, every
        // user's tags on the team count.
        if (Context.TaggedByUsers?.Any() == true)
        {
            var taggedUsersStr = string.Join(", ", Context.TaggedByUsers);
            return $"match(tags, user in [{taggedUsersStr}] and team eq {teamIid}) and possession in [{possessionsStr}]";
        }

        return $"match(tags, team eq {teamIid}) and possession in [{possessionsStr}]";
    }
}
