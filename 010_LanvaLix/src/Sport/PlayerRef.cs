/*
 * Named player reference that also satisfies IPlayer with first and last names.
 */
namespace LanvaLix.Sport
{
	public class PlayerRef : BasicMonikerRef, IPlayer, IDocument
	{
		public string FirstName { get; set; }

		public string LastName { get; set; }
	}
}
