/*
 * Describes one save request for at-bat data. The target is either a single AtBat or a set of
 * event entities, chosen by the constructor and recorded in Mode. Settable flags say which
 * dependent data to refresh, alongside a logging phase. ToString builds a short label, and
 * MergeOptions folds a second request's flags and phase into this one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Pelberia.Baseball.Model.Games;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.BaseballLogger.Model
{
    public sealed class SaveAtBatOptions
    {
        [DebuggerStepThrough]
        public SaveAtBatOptions(AtBat atBat, bool isNonQaAdminMode = false)
        {
            CommonContract.RequiresArgumentNotNull(atBat != null, nameof(atBat));

            AtBat = atBat;

            NonQaAdminMode = isNonQaAdminMode;

            Mode = SaveAtBatOptionsMode.AtBat;
        }

        [DebuggerStepThrough]
        public SaveAtBatOptions(IEnumerable<BatballEventEntity> eventEntities, bool isNonQaAdminMode = false) 
        {
            CommonContract.RequiresArgumentNotNull(eventEntities != null, nameof(eventEntities));
            
            EventEntities = eventEntities;

            NonQaAdminMode = isNonQaAdminMode;

            Mode = SaveAtBatOptionsMode.EventEntities;
        }

        public SaveAtBatOptionsMode Mode { get; }

        public AtBat AtBat { get; }

        public IEnumerable<BatballEventEntity> EventEntities { get; }

        public bool UpdateNextAtBats { get; set; }

        public bool UpdateLineScore { get; set; }

        public bool UpdateStartingLineups { get; set; }

        public bool DeleteAtBat { get; set; }

        public bool UpdateGameAnnotation { get; set; }

        public bool UpdateGameLogDate { get; set; }

        public bool NonQaAdminMode { get; }
        
        public LoggingPhase Phase { get; set; }

        /// <summary>
        /// Builds a label such as "&lt;at-bat&gt; (cascade,starting lineups)". It joins the set
        /// next-at-bat, line-score and lineup flags plus any phase other than None with commas. The
        /// annotation, log-date and delete flags never appear.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            if (UpdateNextAtBats)
            {
                sb.Append("cascade");
            }

            if (UpdateLineScore)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }

                sb.Append("linescore");
            }

            if (UpdateStartingLineups)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }

                sb.Append("starting lineups");
            }

            if (Phase != LoggingPhase.None)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }

                sb.Append(Phase);
            }

            // The parentheses are added only when something was listed, so a request with no flags
            // and phase None prints just the at-bat.
            if (sb.Length > 0)
            {
                sb.Insert(0, " (");
                sb.Append(")");
            }

            // In entity mode AtBat is null, and inserting a null object adds nothing, so only the
            // parenthesised part remains.
            sb.Insert(0, AtBat);

            return sb.ToString();
        }

        /// <summary>
        /// Each refresh flag becomes the OR of both requests, so merging never clears one.
        /// DeleteAtBat, Mode and the targets are left unchanged, and other must be non-null.
        /// </summary>
        public void MergeOptions(SaveAtBatOptions other)
        {
            UpdateNextAtBats = UpdateNextAtBats || other.UpdateNextAtBats;
            UpdateLineScore = UpdateLineScore || other.UpdateLineScore;
            UpdateStartingLineups = UpdateStartingLineups || other.UpdateStartingLineups;

            UpdateGameAnnotation = UpdateGameAnnotation || other.UpdateGameAnnotation;
            UpdateGameLogDate = UpdateGameLogDate || other.UpdateGameLogDate;

            // Equal phases are kept as they are, while differing phases collapse to None instead
            // of either one winning.
            if (Phase != other.Phase)
            {
                Phase = LoggingPhase.None;
            }
        }
    }
}
