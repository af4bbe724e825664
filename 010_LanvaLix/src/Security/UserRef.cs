using LanvaLix.Sport;

namespace LanvaLix.Security
{
	/// <summary>
	/// Reference to a user: the user's document id and iid, name, user id and team.
	/// </summary>
	public class UserRef : DocumentRef
	{
		public string First { get; set; }

		public string Last { get; set; }

		public uint Userid { get; set; }

		public string Username { get; set; }

		public TeamRef Team { get; set; }
	}
}
