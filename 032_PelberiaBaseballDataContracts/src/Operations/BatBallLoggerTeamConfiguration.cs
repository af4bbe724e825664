using LanvaLix.Operations.WorkflowConfigurations;

namespace Pelberia.Baseball.DataContracts.Operations
{
    /// <summary>
    /// Per-team logging rules for the bat-ball logger.
    /// </summary>
    public class BatBallLoggerTeamConfiguration
    {
        public BatballLoggingWorkflow LoggingWorkflow { get; set; }

        public bool SupportsAdvancedTags { get; set; }

        public bool AllowsIncompleteLineupOrNoLineScore {
            get;
            set;
        }

        /// <summary>
        /// Retained for legacy automations that may still check this value right now. Scheduled to be removed in future.
        /// </summary>
        public bool AllowsDuplicateBatters { get; set; }

        /// <summary>
        /// For baseball, we need to add a second 2nd base runner on every bat in an extra inning half
        /// </summary>
        public bool ShouldAddExtraInningHalf2ndBaseRunner {
            get;
            set;
        }

        /// <summary>
        /// We should inherit this setting on the clients instead of the organisation
        /// </summary>
        public VelocityUnit VelocityUnit { get; set; }

        public bool PermitPracticeMode {
            get;
            set;
        }

        /// <summary>
        /// A separate flag from PermitPracticeMode; the two are not linked by anything here.
        /// </summary>
        public bool AllowsDHBatsInsteadPositionChange {
            get;
            set;
        }
    }
}
