/*
 * Declares an API entity whose only added data is a name.
 */
namespace LanvaLix
{
	public class BasicMoniker : ApiEntity
	{
		public string Name { get; set; }
	}
}
