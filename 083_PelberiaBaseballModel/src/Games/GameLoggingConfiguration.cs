/*
 * An immutable set of switches for how a game is logged: the workflow, the relaxed lineup, batter
 * and DH rules, the extra-inning runner rule, the default velocity unit and whether the game is
 * practice. All values are fixed at construction.
 */
namespace Pelberia.Baseball.Model.Games
{
    public class GameLoggingConfiguration : IGameLoggingConfiguration
    {
        /// <summary>
        /// Builds a new instance on each read, with the D1College workflow, advanced tags on, MPH
        /// velocity and every other flag off.
        /// </summary>
        public static GameLoggingConfiguration Default => new GameLoggingConfiguration(LoggingWorkflow.D1College,
            true, false, false, false, MeasureVelocity.MPH, false, false);

        /// <summary>
        /// Arguments map in order onto the matching properties. The compiler does not catch swapped
        /// bool arguments, so named arguments help at call sites.
        /// </summary>
        public GameLoggingConfiguration(LoggingWorkflow workflow, bool supportsAdvancedTags,
            bool allowsIncompleteLineupOrNoLineScore, bool allowsDuplicateBatters,
            bool shouldAddExtraInningHalf2NdBaseRunner, MeasureVelocity velocityUnit, bool isPracticeGame,
            bool allowsDHBatsInsteadPositionChange)
        {
            LoggingWorkflow = workflow;
            SupportsAdvancedTags = supportsAdvancedTags;
            AllowsIncompleteLineupOrNoLineScore = allowsIncompleteLineupOrNoLineScore;
            AllowsDuplicateBatters = allowsDuplicateBatters;
            ShouldAddExtraInningHalf2ndBaseRunner = shouldAddExtraInningHalf2NdBaseRunner;
            DefaultVelocityUnit = velocityUnit;
            IsPracticeGame = isPracticeGame;
            AllowsDHBatsInsteadPositionChange = allowsDHBatsInsteadPositionChange;
        }

        public LoggingWorkflow LoggingWorkflow { get; }
        public bool SupportsAdvancedTags { get; }
        public bool AllowsIncompleteLineupOrNoLineScore { get; }
        public bool AllowsDuplicateBatters { get; }
        public bool ShouldAddExtraInningHalf2ndBaseRunner { get; }
        public MeasureVelocity DefaultVelocityUnit { get; }
        public bool IsPracticeGame { get; }
        public bool AllowsDHBatsInsteadPositionChange { get; }
    }
}
