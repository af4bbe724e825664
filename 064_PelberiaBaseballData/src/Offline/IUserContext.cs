namespace Pelberia.Baseball.Data.Offline;

/// <summary>
/// The baseball app's signed-in user (see UserContext): the offline data provider sets it when it
/// is configured for a user and clears it on sign-out. The editor's IUserContext of Pelberia.Data
/// is another, read-only shape.
/// </summary>
public interface IUserContext
{
    bool IsAuthenticated { get; }

    IUserProfile? Current { get; set; }

    event Action? Changed;

    event Action? Loaded;

    void RaiseChanged();
}

/// <summary>
/// The signed-in baseball user with the team telemetry fields (see UserProfile).
/// </summary>
public interface IUserProfile
{
    string UserId { get; }
    string UserName { get; }
    string? TeamId { get; }
    IEnumerable<string> Scopes { get; }
    string? TeamName { get; }
    string? LeagueName { get; }
    string? LeagueId { get; }
    string? ConferenceName { get; }
    string? ConferenceId { get; }
    string? DivisionName { get; }
    string? DivisionId { get; }
    string? DefaultSportName { get; }
}
