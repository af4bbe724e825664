namespace LanvaLix.Operations.WorkflowConfigurations;

/// <inheritdoc />
public class BatballLoggerGameLoggingConfiguration
{
    /// <summary>
    /// The configuration for the home team
    /// </summary>
    public BatballLoggerTeamConfiguration HomeTeam { get; set; }
    
    /// <summary>
    /// The configuration for the away team
    /// </summary>
    public BatballLoggerTeamConfiguration AwayTeam { get; set; }
}
