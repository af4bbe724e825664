/*
 * One game in a team's schedule: its order, date, opponent and side, phase progress, video and
 * pitch chart status, comments and competition.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations.Customer
{
    public class TeamGameSchedule : ApiEntity
    {
        public int OrderNumber { get; set; }

        public DateTime GameDate { get; set; }

        public GamePhase GamePhase { get; set; }

        /// <summary>
        /// Only the latest completed phase is kept here, while CompletedPhases keeps every finished
        /// one. The two are stored separately.
        /// </summary>
        public GamePhase PreviousCompletedGamePhase { get; set; }

        public List<GamePhase> CompletedPhases { get; set; }

        public int? GameDoubleHeader { get; set; }

        public TeamRef Opponent { get; set; }

        /// <summary>
        /// True when the opponent is the away side.
        /// </summary>
        public bool IsOpponentAway { get; set; }

        public VideoSource VideoType { get; set; }

        public List<Comment> Comments { get; set; }

        public BasicMonikerRef Competition { get; set; }

        public bool CustomerHasPitchCharts { get; set; }

        public bool OpponentHasPitchCharts { get; set; }

        /// <summary>
        /// These three flags are separate stored values. Nothing in this class derives them from
        /// each other or from UploadedVideoAngles.
        /// </summary>
        public bool HasAllVideoUploaded { get; set; }

        public bool HasAnyVideoUploaded { get; set; }

        public bool HasAnyVideoUploading { get; set; }

        public bool HasIngestedCharts { get; set; }

        public VideoUploadAngle[] UploadedVideoAngles { get; set; }
    }
}
