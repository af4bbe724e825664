/*
 * Implements the instance service without cross-instance support: Dispose and Initialize do
 * nothing, and the other three members throw NotSupportedException.
 */
using System;

namespace TelvaRia.App.Services.CrossInstance;

public class MacAppInstancesService : IAppInstancesService
{
    public void Dispose() { }
    public bool IsMainInstance => throw new NotSupportedException();
    public void Initialize() { }
    public void SendIpcMessage(string[] contextLaunchArgs) => throw new NotSupportedException();
    public void QueueAppExit() => throw new NotSupportedException();
}
