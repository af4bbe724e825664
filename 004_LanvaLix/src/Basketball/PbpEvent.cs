/*
 * Holds one play-by-play event of a game: its time, both lineups, two player references, a team, a
 * text description and index values.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PbpEvent : Composite
	{
		public uint EventIid { get; set; }
		public System.DateTime Utc { get; set; }
		public GameRef Game { get; set; }
		public List<PlayerRef> OffensiveLineup { get; set; }
		/// <summary>
		/// Each lineup is held twice, as PlayerRef objects and as uint ids, and nothing here keeps
		/// the two lists matched.
		/// </summary>
		public List<uint> OnOffense { get; set; }
		public List<PlayerRef> DefensiveLineup { get; set; }
		public List<uint> OnDefense { get; set; }
		public BasicMonikerRef Pplayer { get; set; }
		public BasicMonikerRef Splayer { get; set; }
		public MonikerRef Team { get; set; }
		public string Description { get; set; }
		public int EventNum { get; set; }
		public int Index { get; set; }
		public int Duration { get; set; }
	}
}
