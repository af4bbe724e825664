namespace Pelberia.Api.Commands.Baseball;

/// <summary>
/// One sort key of a search, by field name; the keys apply in list order.
/// </summary>
public class SortOrder
{
    public string By { get; set; }
}

/// <summary>
/// The fields team roster searches sort by.
/// </summary>
public enum BaseballTeamRosterOrderBy
{
    LastName,
    FirstName,
    PositionCode
}
