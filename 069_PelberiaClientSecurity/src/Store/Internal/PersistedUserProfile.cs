/*
 * User profile kept in the store. It is plain settable properties plus Setup overloads that copy
 * data in from a session, a token set, a team member list or a team. A null session or null tokens
 * leave the profile unchanged. ToRefModel turns the identity fields into a UserRef and gives the
 * team only by TeamId.
 */
using Pelberia.Data;
using LanvaLix;
using LanvaLix.Security;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Security.Store.Internal
{
    internal class PersistedUserProfile : IUserProfile
    {
        public ILoginTokenSet Tokens { get; set; }

        public string UserId { get; set; }

        public Sport DefaultSport { get; set; }

        public string UserName { get; set; }

        public string First { get; set; }

        public string Last { get; set; }

        public string FullName { get; set; }

        public IEnumerable<string> Scope { get; set; }

        public IEnumerable<Sport> Sports { get; set; }

        public uint CustomerId { get; set; }

        public string TeamId { get; set; }

        /// <summary>
        /// Private setter: only Setup(Team) assigns it.
        /// </summary>
        public Team AssignedTeam { get; private set; }

        /// <summary>
        /// Starts empty rather than null, so it can be enumerated before Setup is called.
        /// </summary>
        public IEnumerable<UserRef> TeamMembers { get; set; } = System.Array.Empty<UserRef>();

        public string LeagueId { get; set; }

        public void SelectDefaultSport(Sport sport)
        {
            // Picks the given sport, else the first of Sports, else the default Sport value. For
            // example, passing null while Sports is empty or null gives the default.
            DefaultSport = sport ?? Sports?.FirstOrDefault() ?? Enumerable.Empty<Sport>().FirstOrDefault();
        }

        public void Setup(SessionAccess session)
        {
            if(session is null)
            {
                return;
            }

            // Copies only the customer id, user id and scope; names and team fields are left
            // untouched.
            CustomerId = session.CustomerID;
            UserId = session.UserId;
            Scope = session.Scope;
        }

        public void Setup(ILoginTokenSet tokens)
        {
            if (tokens is null)
            {
                return;
            }

            Tokens = tokens;
        }

        public void Setup(IEnumerable<UserRef> teamMembers)
        {
            // ToList takes a snapshot, so later changes to a lazy source are not seen.
            TeamMembers = teamMembers.ToList();
        }

        public void Setup(User user, IEnumerable<Sport> sports)
        {
            throw new System.NotImplementedException("This instance is immutable");
        }

        public void Setup(Team team)
        {
            AssignedTeam = team;
        }

        public UserRef ToRefModel()
        {
            // The TeamRef carries only the Id; AssignedTeam is not used here.
            return new UserRef
            {
                Id = UserId,
                Iid = CustomerId,
                First = First,
                Last = Last,
                Username = UserName,
                Team = new TeamRef
                {
                    Id = TeamId
                },
            };
        }
    }
}
