/*
 * Extends PossessionEvent with IApiEntity identity, owner, update time, internal flag and deletion
 * fields.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PossessionEntity : PossessionEvent, IApiEntity
	{
		public string Id { get; set; }

		public uint Iid { get; set; }

		public System.DateTime Updated { get; set; }

		/// <summary>
		/// Deleted is a non-nullable DateTime, so IsDeleted is the field that tells whether it
		/// applies.
		/// </summary>
		public bool IsDeleted { get; set; }

		public System.DateTime Deleted { get; set; }

		public OwnerRef Owner { get; set; }

		public bool Internal { get; set; }
	}
}
