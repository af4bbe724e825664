using System.Linq;

namespace TelvaRia.App.Services.CrossInstance;

/// <summary>
/// Payload sent from a second launch to the running instance, serialized as JSON over the pipe.
/// </summary>
public class CrossInstanceMessage
{
    /// <summary>
    /// The launch context arguments to be used to select a game.
    /// </summary>
    public string[] ContextLaunchArgs { get; set; }

    /// <summary>
    /// Null and empty arrays both print as "&lt;Empty&gt;" so log lines stay readable.
    /// </summary>
    public override string ToString() => 
        ContextLaunchArgs is null || !ContextLaunchArgs.Any()
            ? "ContextLaunchArgs: <Empty>"
            : $"ContextLaunchArgs: {string.Join(", ", ContextLaunchArgs)}";
}
