/*
 * Contract for sending launch context arguments to another running instance.
 */
namespace TelvaRia.App.Services.CrossInstance;

public interface IPipeClient
{
    void SendMessage(string[] contextLaunchArgs);
}
