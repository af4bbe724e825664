/*
 * Request for validating a game: the data source, a logging configuration, and the pitch camera
 * location as an int.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Operations.WorkflowConfigurations;

namespace LanvaLix.Operations;

public class ValidateGameRequest
{
    public Datasource DbDataSource { get; set; }
    public BatballLoggerGameLoggingConfiguration LoadGameLoggingConfiguration { get; set; }
    public int PitchCameraLocation { get; set; }
}
