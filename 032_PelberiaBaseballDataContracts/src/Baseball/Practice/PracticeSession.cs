/*
 * Data contract for one practice session: its type, home and away teams, local and UTC dates,
 * league, season, line score, source info and labels. PracticeSessionPlayer and
 * TrainingWorkoutGroup point back to it through their Session property.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts.Sport;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
    public class PracticeSession : ApiEntity
    {
        public PracticeSessionType Type { get; set; }
        public Sport.TeamRef AwayTeam { get; set; }
        public Sport.TeamRef HomeTeam { get; set; }
        public DateTime Date { get; set; }
        public DateTime Utc { get; set; }
        public MonikerRef League { get; set; }
        public string Name { get; set; }
        public BasicMonikerRef Season { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// Nullable, unlike Date, Utc and Created, so a missing log date stays distinct from
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? LogDate { get; set; }
        public DocumentRef Sport { get; set; }
        public LineScore LineScore { get; set; }
        public int DoubleHeader { get; set; }
        public int InningsNumber { get; set; }
        public SourceInfo SourceInfo { get; set; }
        /// <summary>
        /// Both PitchCom lists default to an empty array, so readers can enumerate them without a
        /// null check unless null is assigned later.
        /// </summary>
        public IEnumerable<string> PitchComAwayTeam { get; set; } = Array.Empty<string>();
        public IEnumerable<string> PitchComHomeTeam { get; set; } = Array.Empty<string>();
        /// <summary>
        /// Unlike the PitchCom lists, this has no default and is null until set.
        /// </summary>
        public List<TrainingWorkoutLabel> Labels { get; set; }
        public DateTime Created { get; set; }
    }
}
