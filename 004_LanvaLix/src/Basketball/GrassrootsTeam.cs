/*
 * Plain team record of id, name and division, not an ApiEntity.
 */
namespace LanvaLix.Basketball
{
	public class GrassrootsTeam
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public string Division { get; set; }
	}
}
