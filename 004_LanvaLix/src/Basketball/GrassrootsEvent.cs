/*
 * Names an event with its league, season and the set of available data kinds. Duplicate entries
 * collapse.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball
{
	public class GrassrootsEvent : ApiEntity
	{
		public string Name { get; set; }

		public DocumentRef League { get; set; }

		public BasicMonikerRef Season { get; set; }

		public HashSet<string> AvailableData { get; set; }
	}
}
