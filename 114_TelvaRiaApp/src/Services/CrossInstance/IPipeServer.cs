/*
 * Declares a disposable server that a caller starts with InitializePipeServer.
 */
namespace TelvaRia.App.Services.CrossInstance;

public interface IPipeServer : IDisposable
{
    void InitializePipeServer();
}
