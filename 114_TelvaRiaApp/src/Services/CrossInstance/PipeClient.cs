/*
 * Serializes launch arguments to UTF-8 JSON and writes them once to the named pipe, opening a
 * fresh connection per call; the name comes from PipeServer.GetPipeName so both ends match.
 */
using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using Newtonsoft.Json;
using Serilog;

namespace TelvaRia.App.Services.CrossInstance;

public class PipeClient : IPipeClient
{
    private const int ConnectionTimeout = 2000; //ms

    public void SendMessage(string[] contextLaunchArgs)
    {
        // Null or empty input throws before the try block, so this error reaches the caller rather
        // than the log.
        if (contextLaunchArgs is null || contextLaunchArgs.Length == 0) throw new InvalidOperationException($"{nameof(contextLaunchArgs)} cannot be empty.");
        
        try
        {
            using var pipeClient = new NamedPipeClientStream(".", PipeServer.GetPipeName(), PipeDirection.Out, PipeOptions.None, TokenImpersonationLevel.Impersonation);
            pipeClient.Connect(ConnectionTimeout);
            var message = new CrossInstanceMessage { ContextLaunchArgs = contextLaunchArgs };
            var buffer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            pipeClient.Write(buffer, 0, buffer.Length);
        }
        catch (Exception e)
        {
            // Connection timeouts and write failures are only logged; the caller gets no signal
            // that delivery failed.
            Log.Error(e, "Error occurred when initializing the pipe client.");
        }
    }
}
