namespace LanvaLix.Operations.WorkflowConfigurations;

/// <summary>
/// Provides a cascading configuration for a Batball logger where each setting can be individually defined as nullable.
/// This allows flexible fallback to a default or parent configuration when specific options are not set.
/// </summary>
public class BatballLoggerTeamNullableConfiguration
{
    /// <summary>
    /// Gets or sets the logging workflow used by the team.
    /// </summary>
    public BatballLoggingWorkflow? LoggingWorkflow { get; set; }

    /// <summary>
    /// Gets or sets the unit used to track velocity for the team.
    /// </summary>
    public VelocityUnit? VelocityUnit { get; set; }

    /// <summary>
    /// Gets or sets whether advanced tags are supported.
    /// </summary>
    public bool? SupportsAdvancedTags { get; set; }

    /// <summary>
    /// Gets or sets whether incomplete line-ups or line scores are allowed.
    /// </summary>
    public bool? AllowsIncompleteLineupOrNoLineScore { get; set; }

    /// <summary>
    /// Gets or sets whether duplicate batters are allowed.
    /// </summary>
    public bool? AllowsDuplicateBatters { get; set; }

    /// <summary>
    /// Gets or sets whether an extra 2nd base runner is allowed when starting a new inning.
    /// </summary>
    public bool? ShouldAddExtraInningHalf2ndBaseRunner { get; set; }

    /// <summary>
    /// Gets or sets whether practice mode is allowed.
    /// </summary>
    public bool? PermitPracticeMode { get; set; }

    /// <summary>
    /// Gets or sets whether the designated hitter is allowed to bat without automatically triggering a position change.
    /// </summary>
    public bool? AllowsDHBatsInsteadPositionChange { get; set; }
    
    /// <summary>
    /// Gets or sets whether simultaneous logging is allowed.
    /// </summary>
    public bool? SimultaneousLogging { get; set; }
}
