/*
 * Play item in a possession; adds nothing to PossessionItemEvent.
 */
namespace LanvaLix.Basketball
{
	public class PossessionPlayEvent : PossessionItemEvent
	{
	}
}
