/*
 * Permission group reference; its Type is serialized even when it has the default value, Logger.
 */
using System;

using Newtonsoft.Json;

namespace LanvaLix.Security
{
	public class PermissionGroupRef : BasicMonikerRef
	{
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public PermissionGroupType Type { get; set; }
	}
}
