/*
 * Document contract for player data with a full name and its parts.
 */
namespace LanvaLix.Sport
{
	public interface IPlayer : IDocument
	{
		string Name { get; set; }
		string FirstName { get; set; }
		string LastName { get; set; }
	}
}
