/*
 * Listens on a named pipe for one client at a time and passes received launch arguments to
 * LaunchContextHelper. Each connection gets a fresh server stream: the callback reads the whole
 * message, disposes the stream, then calls InitializePipeServer again to wait for the next client,
 * until Dispose stops the cycle.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Newtonsoft.Json;
using Serilog;
using TelvaRia.App.Utilities;

namespace TelvaRia.App.Services.CrossInstance;

public class PipeServer : IPipeServer
{
    private const string PipeNameBase = "TelvaRia.BCA.Pipe";
    /// <summary>
    /// Serializes the read-and-broadcast block across connection callbacks.
    /// </summary>
    private readonly object _pipeServerThreadLock = new object();

    private NamedPipeServerStream _pipeServer;
    
    /// <inheritdoc />
    public void Dispose() => _pipeServer?.Dispose();

    /// <summary>
    /// Instantiate a server to listen to messages from other instances.
    /// </summary>
    public void InitializePipeServer()
    {
        try
        {
            // Allows one server instance on this name and inbound data only.
            _pipeServer = new NamedPipeServerStream(GetPipeName(), PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _pipeServer.BeginWaitForConnection(OnPipeMessageReceived, _pipeServer);
        }
        catch (Exception e)
        {
            // A failure leaves this instance with no listener until InitializePipeServer is called
            // again.
            Log.Error(e, "Error occurred when initializing the pipe server.");
        }
    }

    /// <summary>
    /// Handles a received cross-instance message on the named pipe.
    /// </summary>
    private void OnPipeMessageReceived(IAsyncResult iAsyncResult)
    {
        try
        {
            _pipeServer.EndWaitForConnection(iAsyncResult);
            lock (_pipeServerThreadLock)
            {
                // ReadToEnd returns only once the client closes its end, which PipeClient does by
                // disposing its stream after its single write.
                using var reader = new StreamReader(_pipeServer);
                var message = JsonConvert.DeserializeObject<CrossInstanceMessage>(reader.ReadToEnd());
                Log.Information($"Received pipe message, {message}");
                if (message.ContextLaunchArgs is not null && message.ContextLaunchArgs.Any())
                    LaunchContextHelper.BroadcastLaunchContext(message.ContextLaunchArgs);
            }
        }
        catch (ObjectDisposedException)
        {
            // Dispose closed the stream during the wait, so the loop ends here; the finally block
            // still runs but InitializePipeServer is skipped.
            return;
        }
        catch (Exception e)
        {
            Log.Error(e, "Error occurred when receiving pipe message.");
        }
        finally
        {
            _pipeServer.Dispose();
        }

        // Reached after success or a logged error, so one bad message does not stop listening.
        InitializePipeServer();
    }

    /// <summary>
    /// Client and server must build the same name; the session id keeps users on one machine apart,
    /// e.g. "TelvaRia.BCA.Pipe.&lt;type&gt;.1".
    /// </summary>
    public static string GetPipeName()
    {
        var pipeName = new StringBuilder(PipeNameBase);
        if(!string.IsNullOrEmpty(AppVersion.Current.ReleaseType))
            pipeName.Append($".{AppVersion.Current.ReleaseType}");
        pipeName.Append($".{Process.GetCurrentProcess().SessionId}");
        return pipeName.ToString();
    }
}
