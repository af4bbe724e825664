/*
 * Profile of the signed-in user, filled through Setup overloads that each take a different input:
 * session access, tokens, team members, a user with sports, or a team. SelectDefaultSport picks a
 * sport, and ToRefModel returns a UserRef.
 */
using LanvaLix.Security;
using LanvaLix.Sport;
using System.Security.Claims;

namespace Pelberia.Data;

public interface IUserProfile
{
	ILoginTokenSet Tokens { get; }

	string UserId { get; }

	Sport DefaultSport { get; }

	string? UserName { get; }

	string? FullName { get; }

	IEnumerable<string> Scope { get; }

	IEnumerable<Sport> Sports { get; }

	IEnumerable<UserRef> TeamMembers { get; }

    uint CustomerId { get; }

    string? TeamId { get; }

	Team? AssignedTeam { get; }

	void Setup(SessionAccess session);

	void Setup(ILoginTokenSet tokens);

	void Setup(IEnumerable<UserRef> teamMembers);

	void Setup(User user, IEnumerable<Sport> sports);

	void Setup(Team team);

	void SelectDefaultSport(Sport sport);

	UserRef ToRefModel();
}
