/*
 * Marks types that carry a reference to the sport they belong to.
 */
namespace LanvaLix.Sport
{
	public interface ISportBound
	{
		DocumentRef Sport { get; set; }
	}
}
