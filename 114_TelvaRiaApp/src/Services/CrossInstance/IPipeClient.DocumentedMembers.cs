namespace TelvaRia.App.Services.CrossInstance;

/// <summary>
/// Sends launch arguments from a secondary instance to the main one.
/// </summary>
public interface IPipeClient
{
    /// <summary>
    /// The launch context arguments to be sent and used to select a game.
    /// </summary>
    void SendMessage(string[] contextLaunchArgs);
}
