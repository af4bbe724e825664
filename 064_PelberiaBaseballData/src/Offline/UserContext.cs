/*
 * Holds the signed-in user's profile and tells listeners when it changes. Setting a different
 * instance raises Changed and, for a non-null value, also Loaded, so listeners can wait for a real
 * profile. UserProfile carries the user's ids, scopes and team details. The team details can be
 * refreshed in place, which keeps both the instance and its equality unchanged.
 */
using System.Globalization;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Data;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Offline;

public sealed class UserContext : IUserContext
{
    private IUserProfile? _current;

    public bool IsAuthenticated => Current != null;

    public IUserProfile? Current
    {
        get => _current;
        set
        {
            // On interface types == compares references, so assigning the same instance does
            // nothing, while a new but equal UserProfile still raises the events.
            if (_current == value) return;

            _current = value;

            // Changed fires first and also fires for null, as on logout; Loaded follows only for a
            // non-null profile.
            Changed?.Invoke();

            if (value != null)
            {
                Loaded?.Invoke();
            }
        }
    }

    public event Action? Changed;
    public event Action? Loaded;

    /// <summary>
    /// Raises Changed without replacing Current, as SwitchOfflineDatabase does.
    /// </summary>
    public void RaiseChanged() => Changed?.Invoke();
}

public sealed class UserProfile : IUserProfile, IEquatable<UserProfile>
{
    /// <summary>
    /// Scopes stay empty and all team fields stay null.
    /// </summary>
    internal UserProfile(string userId, string username)
    {
        UserId = userId;
        UserName = username;
    }

    public UserProfile(Baseball.Model.User bbUser, Team? team = null)
    {
        UserId = bbUser.Id!;
        UserName = bbUser.Username!;
        TeamId = bbUser.TeamId!;
        Scopes = bbUser.Scopes.ToArray();

        ApplyTeamTelemetry(team, bbUser.SportId);
    }

    public UserProfile(User dbUser, Team? team = null)
    {
        UserId = dbUser.Id;
        UserName = dbUser.Username;
        TeamId = dbUser.Team?.Id;

        if (dbUser.Scope != null)
        {
            Scopes = dbUser.Scope.ToArray();
        }

        ApplyTeamTelemetry(team, dbUser.Team?.Sport?.Id);
    }

    public IEnumerable<string> Scopes { get; } = [];

    public string UserId { get; }
    public string UserName { get; }
    public string? TeamId { get; }

    // Team telemetry (denormalized, applied from API)
    public string? TeamName { get; private set; }
    public string? LeagueName { get; private set; }
    public string? LeagueId { get; private set; }
    public string? ConferenceName { get; private set; }
    public string? ConferenceId { get; private set; }
    public string? DivisionName { get; private set; }
    public string? DivisionId { get; private set; }

    // Bootstrap data
    public string? DefaultSportName { get; private set; }

    public override string ToString() => $"{GetType().Name}: {UserName}";

    /// <summary>
    /// Team fields are left out, so refreshing them in place keeps the profile equal. GetHashCode
    /// uses UserId alone, which is consistent because equal profiles share it.
    /// </summary>
    public bool Equals(UserProfile? other)
        => other != null
            && UserId == other.UserId
            && UserName == other.UserName
            && Scopes.SequenceEqual(other.Scopes);

    public override bool Equals(object? obj) => Equals(obj as UserProfile);

    public override int GetHashCode() => UserId?.GetHashCode() ?? 0;

    private void ApplyTeamTelemetry(Team? team, string? userSportId)
    {
        // Without a team, only the sport name is set; the team fields keep any earlier values.
        if (team == null)
        {
            DefaultSportName = MapSportName(userSportId);
            return;
        }

        // Example: Name "  " with FullName "North Hawks" gives TeamName "North Hawks". For the
        // sport, the user's sport id wins over the team's.
        TeamName = !string.IsNullOrWhiteSpace(team.Name) ? team.Name : team.FullName;
        LeagueName = team.League?.Name;
        LeagueId = team.League?.Id;
        ConferenceName = team.Conference?.Name;
        ConferenceId = team.Conference?.Id;
        DivisionName = team.Division?.Name;
        DivisionId = team.Division?.Id;
        DefaultSportName = MapSportName(userSportId ?? team.Sport?.Id);
    }

    internal void UpdateTeamTelemetry(Baseball.Model.User bbUser, Team? team)
        => ApplyTeamTelemetry(team, bbUser.SportId);

    /// <summary>
    /// Returns null when no name is found; otherwise the name lower-cased with the invariant
    /// culture.
    /// </summary>
    internal static string? MapSportName(string? sportId)
    {
        var sportName = DbConstants.Sports.GetNameById(sportId);
        return sportName?.ToLower(CultureInfo.InvariantCulture);
    }
}
