using System;

namespace TelvaRia.App.Services.CrossInstance;

/// <summary>
/// Single-instance coordination per platform; call Initialize once the application exists.
/// </summary>
public interface IAppInstancesService : IDisposable
{
    /// <summary>
    /// Check if the current instance is the first instance to run.
    /// </summary>
    bool IsMainInstance { get; }
        
    /// <summary>
    /// Starts listening for messages from other instances if this instance is the main instance, and performs a queued exit if one is pending.
    /// </summary>
    void Initialize();
    
    /// <summary>
    /// Sends an IPC message to the running instance, if one exists, with the provided launch context arguments. The method will wait for a connection until
    /// its internal timeout (currently 2 seconds) expires.
    /// </summary>
    void SendIpcMessage(string[] contextLaunchArgs);

    /// <summary>
    /// Queue exit of the app. Exit is immediate if called after the application has been created.
    /// </summary>
    void QueueAppExit();
}
