/*
 * Extends a play-by-play event with IApiEntity identity, owner, update time, internal and deletion
 * flags, plus an integer Clock.
 */
namespace LanvaLix.Basketball
{
	public class PbpEntity : PbpEvent, IApiEntity
	{
		public string Id { get; set; }
		public uint Iid { get; set; }
		public System.DateTime Updated { get; set; }
		public bool IsDeleted { get; set; }
		public System.DateTime Deleted { get; set; }
		public OwnerRef Owner { get; set; }
		public bool Internal { get; set; }
		public int Clock { get; set; }
	}
}
