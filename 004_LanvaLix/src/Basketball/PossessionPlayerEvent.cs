/*
 * Possession item that also records the player it refers to.
 */
using LanvaLix.Sport;
namespace LanvaLix.Basketball
{
	public class PossessionPlayerEvent : PossessionItemEvent
	{
		public BasicMonikerRef Player { get; set; }
	}
}
