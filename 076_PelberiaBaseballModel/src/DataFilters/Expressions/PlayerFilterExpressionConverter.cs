namespace Pelberia.Baseball.Model.DataFilters.Expressions;

/// <summary>
/// The main player filter as a query term: the player in his role, or the members of the chosen
/// team when no single player is chosen, and the team on the side of that role.
/// </summary>
public sealed class PlayerFilterExpressionConverter : IDataFilterExpressionConverter<PlayerFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(PlayerFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        => GetExpressionUnderAdmin(filter, false);

    /// <summary>
    /// An administrator sees every team's data, so for him the term names the player alone and
    /// not the team.
    /// </summary>
    public static DataFilterStringExpression GetExpressionUnderAdmin(PlayerFilter? filter, bool isAdmin)
    {
        if (filter is null || filter.IsEmpty)
            return DataFilterStringExpression.Empty;

        var type = filter.PlayerType;
        string playerExpr = !filter.PlayerId.IsEmpty
            ? ExpressionKeywords.GetPlayerExpression(filter.PlayerId.ToId(), type, true)
            : DataFilterStringExpression.Or(filter.TeamPlayersIds.Select(id => ExpressionKeywords.GetPlayerExpression(id.ToId(), type, true)).ToArray());

        if (isAdmin || filter.TeamId.IsEmpty)
            return playerExpr;

        return DataFilterStringExpression.And(playerExpr, ExpressionKeywords.GetTeamExpression(filter.TeamId.ToId(), type));
    }

    /// <summary>The player matched the way the custom pitch properties name him (fielders by touches, runners by movements).</summary>
    public static DataFilterStringExpression GetCustomPitchPropertiesExpression(PlayerFilter filter)
    {
        ArgumentNullException.ThrowIfNull(filter);
        return filter.PlayerId.IsEmpty
            ? DataFilterStringExpression.Empty
            : ExpressionKeywords.GetPlayerCustomExpression(filter.PlayerId.ToId(), filter.PlayerType);
    }
}
