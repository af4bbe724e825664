using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client.Communication.Interfaces;
using ILogger = Splat.ILogger;

namespace Pelberia.Editor.Avalonia.Communication
{
    // Wraps IPC listeners/connectors on separate Threads so it won't slow down the App
    public abstract class NamedPipeAppSchemeServiceBase : ICustomAppSchemeService, IDisposable
    {
        /// <summary>
        /// The pipe name must match between the running instance's listener and any copy sending to
        /// it.
        /// </summary>
        protected abstract string IpcChannelName { get; }
        
        /// <summary>
        /// Try to register <see cref="ApplicationSettingsBase.ApplicationScheme"/> URL scheme on the system for this application
        /// </summary>
        public abstract void EnsureCustomSchemeAssociation();

        /// <summary>
        /// This method identifies whether the <paramref name="parameters"/> come from the client to AppScheme
        /// This is normally invoked after determining that this instance is the "main" one (<see cref="RegisterAsMainInstance"/>)
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns>true if request was intercepted</returns>
        public virtual bool ProcessInitArguments(string parameters)
        {
            // Every path returns true. Empty parameters send nothing.
            if (string.IsNullOrEmpty(parameters))
            {
                return true;
            }

            Log.Information("AppScheme - processing request intercepted - {Parameters}", parameters);
            // This blocks for up to 15 seconds while connecting to the running instance.
            SendMessage(parameters);
            
            return true;
        }
        
        public virtual void Dispose() { }

        public virtual bool RegisterAsMainInstance()
        {
            // Five attempts with a two-second pause after each failure, so up to ten seconds pass
            // before giving up.
            for (var i = 0; i < 5; i++)
            {
                if (RegisterIpcChannel(i))
                {
                    return true;
                }
                Thread.Sleep(TimeSpan.FromSeconds(2));
            }
            
            Log.Logger.Error("Couldn't register IPC channel (giving up)");

            return false;
        }

        private bool RegisterIpcChannel(int retry)
        {
            try
            {
                // Success is reported once the first listener exists and the task is queued. Errors
                // inside the loop are logged there and never reach the catch below.
                NamedPipeServerStream firstServer = new NamedPipeServerStream(IpcChannelName, PipeDirection.In);
                Task.Run(async () =>
                {
                    while (true)
                    {
                        NamedPipeServerStream server = null;
                        try
                        {
                            // A new server is made for each connection and disposed afterwards, so
                            // clients are served one at a time and each sends one line.
                            server = firstServer ?? new NamedPipeServerStream(IpcChannelName, PipeDirection.In);
                            firstServer = null;
                            await server.WaitForConnectionAsync();
                            using var reader = new StreamReader(server);
                            // Null if the client closes without writing a line. That null is
                            // passed on as is.
                            var connectionString = await reader.ReadLineAsync();
                            HandleMessage(connectionString);
                        }
                        catch (Exception ex)
                        {
                            Log.Logger.Error(ex, "IPC listener failed; retrying");
                            await Task.Delay(TimeSpan.FromSeconds(2));
                        }
                        finally
                        {
                            if (server != null)
                                await server.DisposeAsync();
                        }
                    }
                });
                
                return true;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex,
                    "Couldn't register IPC channel on the current instance (either it has already been registered, or registration failed). Attempt {attempt}", retry + 1);
            }

            return false;
        }

        protected virtual bool HandleMessage(string message)
        {
            return DependencyResolver.Get<IUriHandler>().Handle(message);
        }

        private void SendMessage(string message)
        {
            try
            {
                using NamedPipeClientStream stream = new NamedPipeClientStream(
                    ".",
                    IpcChannelName,
                    PipeDirection.Out);
                // On timeout the error is logged and the message is lost.
                stream.Connect(TimeSpan.FromSeconds(15));
                // The trailing newline plus AutoFlush lets the server's ReadLineAsync complete.
                using var writer = new StreamWriter(stream) { AutoFlush = true };
                writer.WriteLine(message);
                stream.Flush();
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Couldn't get remote UriHandler object. Main instance may not be running.");
            }
        }
    }
}
