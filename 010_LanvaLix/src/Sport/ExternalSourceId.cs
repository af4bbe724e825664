/*
 * Records an entity's identifier in one external source, with an optional update time.
 */
using System;

namespace LanvaLix.Sport
{
	public class ExternalSourceId
	{
		public ExternalSourceType Type { get; set; }
		public string Value { get; set; }

		public string Name { get; set; }
		public DateTime? Updated { get; set; }
	}
}
