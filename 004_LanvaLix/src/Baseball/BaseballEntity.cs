/*
 * Base record for baseball game events. It combines document bookkeeping (string id, numeric Iid,
 * owner, update and deletion stamps, internal flag) with the game state at the event: inning and
 * half, balls, strikes and outs, team runs and lineup. It also holds offense and defense, event
 * numbering and timing, and the game, source and last update site.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;

namespace LanvaLix.Baseball
{
    public class BaseballEntity : Composite, IApiEntity, IDocument, IEvent
    {
        public DateTime Updated { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Deleted is a non-nullable DateTime, so it always holds a value; read IsDeleted to tell
        /// whether the record is deleted.
        /// </summary>
        public DateTime Deleted { get; set; }

        public OwnerRef Owner { get; set; }

        public bool Internal { get; set; }

        public string Id { get; set; }

        public uint Iid { get; set; }

        public int InningNum { get; set; }

        public bool Top { get; set; }

        public int Balls { get; set; }

        public int Strikes { get; set; }

        public int Outs { get; set; }

        /// <summary>
        /// Outs, PrevOuts and EventOuts are three separate stored values, and no code here keeps
        /// them consistent with each other.
        /// </summary>
        public int PrevOuts { get; set; }

        public int EventOuts { get; set; }

        public int HomeTeamRuns { get; set; }

        public int AwayTeamRuns { get; set; }

        public bool Score { get; set; }

        public List<BaseballEventPlayer> Lineup { get; set; }

        public MonikerRef Offense { get; set; }

        public MonikerRef Defense { get; set; }

        public string Description { get; set; }

		/// <summary>
		/// EventNum, Index, Duration, Utc and Description match members that BalkEvent also
		/// declares; both types implement IEvent.
		/// </summary>
		public int EventNum { get; set; }

		public int Index { get; set; }

        public int Duration { get; set; }

        public DateTime Utc { get; set; }

        public BaseballGameRef Game { get; set; }

		public Source Source { get; set; }

        /// <summary>
        /// Nullable, so a record with no recorded update site holds null.
        /// </summary>
        public SynergySite? LastUpdateSite { get; set; }

		public TimeSpan? EventStartTime { get; set; }

		public int EventType { get; set; }
    }
}
