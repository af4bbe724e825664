/*
 * Holds the app's current user profile. It signals Changed on every swap, and signals Loaded plus
 * an ApplicationLoginEvent once loading finishes for a signed-in user. UserProfile is the mutable
 * profile that SessionManager fills in stages through its Setup overloads. The shared None
 * instance marks the signed-out state.
 */
using LanvaLix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Security.Store;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace Pelberia.Editor.Services.Security
{
    using Sport = LanvaLix.Sport.Sport;
    public class UserContext : IUserContext, IUserContextManager
    {
        private readonly IEventManager _eventsManager;

        private readonly IUserProfileStore _profileStore;

        public IUserProfile Current { get; private set; }

        /// <summary>
        /// Compares references with the None sentinel. A null Current also counts as signed out.
        /// </summary>
        public bool IsAuthenticated => Current != null && Current != UserProfile.None;

        public event Action Changed;
        public event Action Loaded;

        public UserContext(IEventManager eventsManager, IUserProfileStore profileStore)
        {
            Current = UserProfile.None;
            _eventsManager = eventsManager;
            _profileStore = profileStore;
        }

        public void ChangeProfileTo(IUserProfile userProfile)
        {
            Current = userProfile;

            // Changed fires on every call, including a swap back to None or to the same profile.
            Changed?.Invoke();
        }

        public void NotifyLoadComplete()
        {
            // While signed out nothing is raised, so signing out never produces a login event.
            if (IsAuthenticated)
            {
                _eventsManager.Raise<ApplicationLoginEvent>();
                Loaded?.Invoke();
            }
        }

        public void UpdateSession(SessionAccess session)
        {
            Current.Setup(session);
        }

        public void UpdateDefaultSport(Sport sport)
        {
            if (IsAuthenticated)
            {
                Current.SelectDefaultSport(sport);
                // Saving runs on the thread pool without being awaited. The call returns before
                // the configuration is stored, and save failures do not reach the caller.
                _ = Task.Run(async () => await _profileStore.SaveProfileConfiguration(Current));
            }
        }

        public Sport GetDefaultSport()
        {
            if (!IsAuthenticated)
            {
                return null;
            }

            return Current.DefaultSport;
        }

        public bool NeedsSportSelection(out IEnumerable<Sport> sports)
        {
            sports = IsAuthenticated ? Current.Sports : [];
            // Only more than one sport needs a choice. With one sport, or while signed out, this
            // returns false and the sport list is empty or single.
            return IsAuthenticated && Current.Sports.Count() > 1;
        }
    }

    public sealed class UserProfile : IUserProfile
    {
        /// <summary>
        /// Built with the private constructor, so every property keeps its default. Scope, Sports
        /// and DefaultSport are null, and TeamMembers is empty.
        /// </summary>
        public static readonly UserProfile None = new();

        public Sport DefaultSport { get; set; }

        public DocumentRef UserIdRef { get; set; }

        public ILoginTokenSet Tokens { get; set; }
        public IEnumerable<string> Scope { get; set; }

        public uint CustomerId { get; set; }
        public string UserId { get; set; }

        private TeamRef Team { get; set; }

        public string TeamId { get; set; }

        public Team AssignedTeam { get; private set; }

        private string First { get; set; }

        private string Last { get; set; }

        public string FullName { get; set; }

        public string UserName { get; set; }

        public IEnumerable<Sport> Sports { get; set; }

        public UserRef ToRefModel()
        {
            return new UserRef
            {
                Id = UserIdRef.Id,
                Iid = UserIdRef.Iid,
                First = First,
                Last = Last,
                Username = UserName,
                Team = Team
            };
        }

        public IEnumerable<UserRef> TeamMembers { get; set; } = [];

        private UserProfile() { }

        /// <summary>
        /// Credentials may be null. Scope starts empty and is only filled once session details
        /// arrive through Setup(SessionAccess).
        /// </summary>
        public UserProfile(IUserCredentials credentials)
        {
            UserName = credentials?.UserName;
            Tokens = credentials?.Tokens;
            Scope = Enumerable.Empty<string>();
        }

        public void Setup(SessionAccess session)
        {
            // A null session leaves the current ids and scopes untouched.
            if (session is null) return;
            CustomerId = session.CustomerID;
            UserId = session.UserId;
            Scope = session.Scope;
        }

        public void Setup(ILoginTokenSet tokens)
        {
            if (tokens is null) return;
            Tokens = tokens;
        }

        public void Setup(IEnumerable<UserRef> teamMembers)
        {
            // The members are copied into a list, so later changes to the source do not show up
            // here.
            TeamMembers = teamMembers.ToList();
        }

        public void Setup(User user, IEnumerable<Sport> sports)
        {
            Sports = sports;
            UserIdRef = new DocumentRef { Id = user.Id, Iid = user.Iid };
            Team = user.Team;
            TeamId = user.Team?.Id;
            UserName = user.Username;
            First = user.First;
            Last = user.Last;
            // Concatenating a null part yields an empty string. First "Ann" with a null Last gives
            // "Ann ".
            FullName = user.First + " " + user.Last;
            DefaultSport = sports.FirstOrDefault();
        }

        public void Setup(Team team)
        {
            AssignedTeam = team;
        }

        public void SelectDefaultSport(Sport sport)
        {
            // Passing null falls back to the first available sport.
            DefaultSport = sport ?? Sports.FirstOrDefault();
        }
    }
}
