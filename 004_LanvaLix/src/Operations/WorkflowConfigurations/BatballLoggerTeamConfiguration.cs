namespace LanvaLix.Operations.WorkflowConfigurations;

/// <summary>
/// Represents a configuration for a Batball logger team.
/// </summary>
public class BatballLoggerTeamConfiguration
{
    /// <summary>
    /// The logging workflow that the team uses
    /// </summary>
    public BatballLoggingWorkflow LoggingWorkflow { get; set; }
    
    /// <summary>
    /// The unit that the team uses to track velocity
    /// </summary>
    public VelocityUnit VelocityUnit { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the configuration supports advanced tags.
    /// </summary>
    public bool SupportsAdvancedTags { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the configuration allows not filling out the line up and line score.
    /// </summary>
    public bool AllowsIncompleteLineupOrNoLineScore { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the configuration allows duplicate batters.
    /// </summary>
    public bool AllowsDuplicateBatters { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the configuration allows to place a 2nd base runner at the start of a new
    /// inning (half-time next inning).
    /// </summary>
    public bool ShouldAddExtraInningHalf2ndBaseRunner { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the configuration allows practice mode.
    /// </summary>
    public bool PermitPracticeMode { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the configuration allows the designated hitter bats instead of the player
    /// Automatically making a substitution.
    /// </summary>
    public bool AllowsDHBatsInsteadPositionChange { get; set; }
}
