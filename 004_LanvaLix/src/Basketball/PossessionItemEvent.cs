/*
 * Leaf item in a possession, holding a description, an event number and an iid.
 */
namespace LanvaLix.Basketball
{
	public class PossessionItemEvent : Leaf
	{
		public string Description { get; set; }
		public int EventNum { get; set; }
		public uint iid { get; set; }
	}
}
