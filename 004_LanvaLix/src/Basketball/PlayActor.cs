/*
 * Obsolete record linking a player and team with a string play type.
 */
namespace LanvaLix.Basketball
{
	using System;

	[Obsolete]
	public class PlayActor
	{
		public BasicMonikerRef Player { get; set; }

		public MonikerRef Team { get; set; }

		public string PlayType { get; set; }		
	}
}
