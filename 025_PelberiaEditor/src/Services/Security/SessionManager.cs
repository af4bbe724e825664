/*
 * Builds the signed-in user's profile and installs it through IUserContextManager. The credentials
 * path creates a fresh UserProfile and publishes it straight away. It then raises a status event
 * and fills the profile from the data provider: session, user, leagues, sports, team and team
 * members. Both Set overloads finish in ProfileLoadComplete, which applies the stored sport and
 * raises the load notification. The profile overload skips loading entirely. Clear swaps in
 * UserProfile.None.
 */
using Pelberia.Client.Security.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Pelberia.Client.Security;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using LanvaLix.Security;
using LanvaLix.Sport;
using Serilog;

namespace Pelberia.Editor.Services.Security
{
    using Sport = LanvaLix.Sport.Sport;
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Refactoring", "S4487", Justification = "Properties are useful for debugging")]
    public partial class SessionManager : ISessionManager
    {
        private readonly IUserContextManager _userContextManager;
        private readonly IDataProvider _dataProvider;
        private readonly IEventManager _eventsManager;

        public SessionManager(IEventManager eventsManager, IUserContextManager userContextManager, IDataProvider dataProvider)
        {
            _eventsManager = eventsManager;
            _userContextManager = userContextManager;
            _dataProvider = dataProvider;
        }

        public async Task Set(IUserCredentials credentials, IUserProfileConfiguration config)
        {
            var profile = new UserProfile(credentials);
            // The profile is published before its details load. Changed listeners first see a
            // profile with credentials and an empty Scope.
            _userContextManager.ChangeProfileTo(profile);

            _eventsManager.Raise<StatusInfoEvent, StatusInfoEventArgs>(new StatusInfoEventArgs { InfoMessage = "Loading user profile...", DetailedMessage = "Loading user profile" });
            // Failures from loading, such as InvalidUserProfileException, propagate out of Set
            // before ProfileLoadComplete runs. The partly filled profile then stays current with
            // no load-complete notification.
            await LoadUserInfo(profile).ConfigureAwait(false);

            ProfileLoadComplete(config);
        }

        public Task Set(IUserProfile user, IUserProfileConfiguration config)
        {
            _userContextManager.ChangeProfileTo(user);

            ProfileLoadComplete(config);
            return Task.CompletedTask;
        }

        private void ProfileLoadComplete(IUserProfileConfiguration config)
        {
            var configLoaded = false;
            // With no config, the default sport stays as Setup chose it: the first resolved sport.
            if (config != null)
            {
                _userContextManager.UpdateDefaultSport(config.LastSelectedSport);
                configLoaded = true;
            }

            if (!configLoaded)
            {
                _userContextManager.NeedsSportSelection(out _);
            }

            // UserContext only raises the login event and Loaded when the profile counts as
            // authenticated.
            _userContextManager.NotifyLoadComplete();
        }

        public void Update(SessionAccess session)
        {
            _userContextManager.UpdateSession(session);
        }

        public void Clear()
        {
            _userContextManager.ChangeProfileTo(UserProfile.None);
        }

        private async Task LoadUserInfo(IUserProfile current, System.Threading.CancellationToken cancellation = default)
        {
            // Session details are applied first, so CustomerId, UserId and Scope are in place
            // before the user, league and sport data arrive.
            var session = await _dataProvider.User.GetSessionDetails(cancellation);

            current.Setup(session);

            var userTask = _dataProvider.User.GetUser(cancellation);
            var leaguesTask = _dataProvider.Common.GetLeagues(cancellation);
            var sportsTask = _dataProvider.Common.GetSports(cancellation);
            // The three requests are independent and run concurrently. If any one fails, the await
            // rethrows and loading stops.
            await Task.WhenAll([userTask, leaguesTask, sportsTask]).ConfigureAwait(false);

            // The team can only be fetched after the user is loaded, because its id comes from the
            // user record.
            var team = await TryGetTeam(userTask.Result.Team?.Id, cancellation);

            // Sports are resolved from the User record's own scopes, not from the session scopes
            // set above.
            var sports = ResolveSports(userTask.Result, team, leaguesTask.Result, sportsTask.Result, cancellation);

            if (!sports.Any())
            {
                throw new InvalidUserProfileException("No Team, League or League permissions assigned.");
            }

            // Setup(user, sports) also sets DefaultSport to the first resolved sport.
            current.Setup(userTask.Result, sports.ToArray());
            current.Setup(team);

            if (team != null)
            {
                // Team members are optional. A failed lookup is logged and the profile keeps its
                // empty TeamMembers list, so sign-in still completes.
                try
                {
                    var members = await _dataProvider.Common.GetCustomersByTeam(team.Id, cancellation);
                    // A null member list becomes an empty one before Setup copies it.
                    current.Setup(members ?? []);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Unable to load team and league information for user: {UserId}, teamId: {TeamId}", current.UserId, current.TeamId);
                }
            }
        }

        private async Task<Team> TryGetTeam(string teamId, System.Threading.CancellationToken cancellation)
        {
            if (teamId is null)
            {
                return null;
            }

            return await _dataProvider.Common.GetTeam(teamId, cancellation);
        }

        /// <summary>
        /// Tries three sources in order and returns the first that yields a known sport. First come
        /// leagues granted through allow_league scopes, then the team's sport, then the user's own
        /// league. For example, scopes "allow_league_12" and "allow_league_12_x" both parse to 12.
        /// Distinct leaves [12], the leagues with Iid 12 give their sport ids, and only sports with
        /// those ids are returned.
        /// </summary>
        private static Sport[] ResolveSports(User user, Team team, IEnumerable<League> leagues, IEnumerable<Sport> sports, System.Threading.CancellationToken cancellation)
        {
            // Both sequences are enumerated repeatedly inside the lambdas below, so they are
            // materialized once.
            leagues = leagues.ToArray();
            sports = sports.ToArray();
            var permissionedLeagues = user.Scope.SelectMany(TryParseScope).Distinct().ToArray();
            if (permissionedLeagues.Any())
            {
                var relatedSports = leagues
                    .Where(l => !string.IsNullOrEmpty(l.Sport?.Id) && permissionedLeagues.Contains(l.Iid))
                    .Select(l => l.Sport.Id)
                    .Distinct();
                var permissionedSports = sports.Where(s => relatedSports.Contains(s.Id)).ToArray();
                if (permissionedSports.Any())
                {
                    return permissionedSports;
                }
            }

            if (team?.Sport != null)
            {
                var sport = sports.Where(s => team.Sport.Id == s.Id).ToArray();
                if (sport.Any())
                {
                    return sport;
                }
            }

            if (user.League is not null)
            {
                // The user's league is matched by Id, whereas scope-granted leagues are matched by
                // Iid.
                var sportId = leagues.Where(l => l.Id == user.League.Id).Select(l => l.Sport?.Id).FirstOrDefault();
                var sport = sports.Where(s => s.Id == sportId).ToArray();
                if (sport.Any())
                {
                    return sport;
                }
            }

            // An empty result makes LoadUserInfo throw InvalidUserProfileException.
            return [];
        }

        /// <summary>
        /// The pattern is matched case-insensitively and is not anchored, so the digits after
        /// allow_league_ are captured and any suffix is ignored. The third argument is a 30-second
        /// match timeout.
        /// </summary>
        [GeneratedRegex("allow_league_([0-9]+).*", RegexOptions.IgnoreCase, 30000)]
        private static partial Regex AllowLeaguePattern();

        private static IEnumerable<uint> TryParseScope(string scope)
        {
            var match = AllowLeaguePattern().Match(scope);
            if (!match.Success) yield break;
            // TryParse drops numbers that do not fit a uint. A scope such as
            // "allow_league_99999999999" yields no league rather than throwing.
            if (uint.TryParse(match.Groups[1].Value, out var result))
            {
                yield return result;
            }
        }
    }
}
