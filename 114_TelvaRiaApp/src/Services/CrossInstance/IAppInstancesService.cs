/*
 * Declares the single-instance contract: main-instance check, startup, forwarding launch
 * arguments, and exit.
 */
namespace TelvaRia.App.Services.CrossInstance;

public interface IAppInstancesService : IDisposable
{
    bool IsMainInstance { get; }

    void Initialize();

    void SendIpcMessage(string[] contextLaunchArgs);

    void QueueAppExit();
}
