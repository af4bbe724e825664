/*
 * Represents one basketball possession as a Composite node. It carries the game, period, clock and
 * score context, the offense and defense with their lineups, the players involved, shot position
 * and quality, shot, free-throw and turnover counts, and tags. The class holds data only. Its
 * constructor prepares three of the lists and marks the play slots and Last as unset.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PossessionEvent : Composite
	{
		/// <summary>
		/// Tags, Roots and Plays start empty so callers can add to them at once. Pick, the lineup
		/// lists, OnOffense, OnDefense and PlayActors are not created here and stay null until
		/// assigned.
		/// </summary>
		public PossessionEvent()
		{  
			Tags    = new List<EventTags>();
			Roots   = new List<int>();
			Plays   = new List<int>();
			// The five play slots and Last start at -1, so a slot that was never set reads -1
			// rather than the default 0.
			Plays0  = Plays1 = Plays2 = Plays3 = Plays4 = -1;
			Last    = -1; 
		}

		public bool Ishome { get; set; }

		public int Period { get; set; }

		public int Ftmade { get; set; }

		public int Ftattempt { get; set; }

		public bool Foulshot { get; set; }

		public bool Harddouble { get; set; }

		public bool PickAndRoll { get; set; }

		public int Shot { get; set; }  

		public int Clock { get; set; }

		public bool Sob { get; set; }

		public bool Eob { get; set; }

		public bool Ato { get; set; }

		public bool Zone { get; set; }

		public bool Shortclock { get; set; }

		public bool Press { get; set; }
		 
		public int HomeScore { get; set; }

		public int AwayScore { get; set; }

		public int Bdidx { get; set; }

		public int Last { get; set; }

		public int Plays0 { get; set; }

		public int Plays1 { get; set; }

		public int Plays2 { get; set; }

		public int Plays3 { get; set; }

		public int Plays4 { get; set; }

		public int ShotX { get; set; }

		public int ShotY { get; set; }

		public int ShotDistance { get; set; }

		public bool TransitionRebound { get; set; }

        public bool TransitionSteal { get; set; }

		public BasicMonikerRef Assist { get; set; }

		public BasicMonikerRef Dplayer { get; set; }

		public BasicMonikerRef Splayer { get; set; }

		public BasicMonikerRef Bplayer { get; set; }

		public MonikerRef Defense { get; set; }

		public MonikerRef Offense { get; set; }

		public BasicMonikerRef Oplayer { get; set; }

		public BasicMonikerRef Rplayer { get; set; }

		public List<int> Roots { get; set; }

		public List<int> Plays { get; set; }

		public List<EventTags> Tags { get; set; }

		public List<int> Pick { get; set; }

		public string Description { get; set; }

		public int EventNum { get; set; }

		public int Duration { get; set; }

		public DateTime Utc { get; set; }

		public GameRef Game { get; set; }

		/// <summary>
		/// The PlayerRef lineups and the uint OnOffense and OnDefense lists are set on their own;
		/// nothing here keeps them in step.
		/// </summary>
		public List<PlayerRef> OffensiveLineup { get; set; }

		public List<uint> OnOffense { get; set; }

		public List<PlayerRef> DefensiveLineup { get; set; }

		public List<uint> OnDefense { get; set; }

		public int Shot2Attempt { get; set; }

		public int Shot2Made { get; set; }

		public int Shot3Attempt { get; set; }

		public int Shot3Made { get; set; }

		public int Turnover { get; set; }

		/// <summary>
		/// These actual free-throw counts are separate properties from Ftmade and Ftattempt; this
		/// class never copies one into the other.
		/// </summary>
		public int ActualFtAttempt { get; set; }

		public int ActualFtMade { get; set; }

		public List<PlayActor> PlayActors { get; set; }

		/// <summary>
		/// Nullable, so a possession with no shot-quality value holds null. ShotQualityLevel is not
		/// nullable and falls back to its enum's zero value when never set.
		/// </summary>
		public double? ShotQuality { get; set; }
		public ShotQualityLevelType ShotQualityLevel { get; set; }

		public bool Heave { get; set; }
        
	}
}
