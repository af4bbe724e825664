/*
 * Describes a stored practice session as settable properties over ApiEntity: its two teams, its
 * timing, its league and season, its scoring and its labels. The class has no behaviour of its
 * own.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;

namespace LanvaLix.Baseball.Practice
{
    /// <summary>
    /// A practice session: the two sides, when and where in the season it was held, and its labels.
    /// </summary>
    public class PracticeSession : ApiEntity
    {
        public PracticeSessionType Type { get; set; }
        public TeamRef AwayTeam { get; set; }
        public TeamRef HomeTeam { get; set; }
        public DateTime Date { get; set; }
        public DateTime Utc { get; set; }
        public MonikerRef League { get; set; }
        public string Name { get; set; }
        public BasicMonikerRef Season { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// LogDate is nullable, unlike Date, Utc and Created, which hold DateTime.MinValue when
        /// they are never set.
        /// </summary>
        public DateTime? LogDate { get; set; }
        public DocumentRef Sport { get; set; }
        public LineScore LineScore { get; set; }
        public int DoubleHeader { get; set; }
        public int InningsNumber { get; set; }
        public SourceInfo SourceInfo { get; set; }
        /// <summary>
        /// Both PitchCom lists start empty rather than null, so code can enumerate them on a fresh
        /// instance. Labels has no such default and starts null.
        /// </summary>
        public IEnumerable<string> PitchComAwayTeam { get; set; } = Array.Empty<string>();
        public IEnumerable<string> PitchComHomeTeam { get; set; } = Array.Empty<string>();
        public List<TrainingWorkoutLabel> Labels { get; set; }
        public DateTime Created { get; set; }
    }
}
