/*
 * Declares a disposable server that a caller starts with InitializePipeServer.
 */
using System;

namespace TelvaRia.App.Services.CrossInstance
{
    public interface IPipeServer : IDisposable
    {
        void InitializePipeServer();
    }
}
