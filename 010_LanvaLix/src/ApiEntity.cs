/*
 * Concrete base carrying identity, owner, update time, internal flag and deletion state,
 * implementing IApiEntity.
 */
using System;

namespace LanvaLix
{
	public class ApiEntity : IApiEntity
	{
		public string Id { get; set; }
		public uint Iid { get; set; }
		public DateTime Updated { get; set; }
		public OwnerRef Owner { get; set; }
		public bool Internal { get; set; }
		public bool IsDeleted { get; set; }
		public DateTime Deleted { get; set; }
	}
}
