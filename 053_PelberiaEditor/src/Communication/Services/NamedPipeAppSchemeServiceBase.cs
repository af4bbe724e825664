/*
 * Registers a per-user custom URI scheme in the Windows registry and makes the first running copy
 * of the app the only listener on a named pipe, so that later copies started through the scheme
 * can pass their arguments to it. EnsureCustomSchemeAssociation rewrites the registry keys when
 * the stored launch command differs, then tries to become the main instance. The main instance
 * reads one line per client connection on a background task and hands it to the resolved
 * IUriHandler. In any other copy, ProcessInitArguments writes its arguments as a line to that
 * pipe. Dispose closes the server pipe, which the listener loop treats as its signal to stop.
 */
using Microsoft.Win32;
using Serilog;
using Pelberia.Client.Communication.Interfaces;
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Communication.Services
{
    public abstract class NamedPipeAppSchemeServiceBase : ICustomAppSchemeService, IDisposable
    {
        /// <summary>
        /// Concatenated directly in front of the scheme with no separator, so any backslash between
        /// them must already be part of this value.
        /// </summary>
        protected abstract string UriSubkey         { get; }
        protected abstract string CustomUriScheme   { get; }
        protected abstract string AppSchemeProtocolName { get; }
        protected abstract string IpcChannelName         { get; }
        /// <summary>
        /// Wrapped in double quotes inside the registered launch command, so a path with spaces
        /// still reaches Windows as one token.
        /// </summary>
        protected abstract string ShortcutAppLauncher    { get; }

        /// <summary>
        /// Set only by RegisterIpcChannel and shared with its background reader task; each
        /// successful registration replaces the previous instance without disposing it.
        /// </summary>
        NamedPipeServerStream _mainChannel;
        ILogger               _logger;

        /// <summary>
        /// Created lazily on first use; a race between threads would at worst build two equivalent
        /// loggers.
        /// </summary>
        protected ILogger Logger => _logger ?? (_logger = Log.ForContext(typeof(NamedPipeAppSchemeServiceBase)));

        public virtual void EnsureCustomSchemeAssociation()
        {
            string scheme = CustomUriScheme;
            // Keys are rewritten only when the shell command is missing or differs, ignoring case,
            // from the current launch command.
            if (!IsRegistrationValid(scheme))
            {
                bool result = UpdateRegistryKeys(scheme, AppSchemeProtocolName);
                Logger.Information($"AppScheme registration {(result?"succeeded":"failed")}");
            }

            // Runs even when the registry update failed, because the pipe does not depend on the
            // scheme keys.
            RegisterAsMainInstance();
        }

        /// <summary>
        /// Always returns true; empty input simply means there is nothing to forward.
        /// </summary>
        public virtual bool ProcessInitArguments(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                return true;
            }

            Logger.Information("AppScheme - processing request intercepted - {Parameters}", parameters);

            // Failures are logged inside SendMessage and never reach the caller.
            SendMessage(parameters);

            return true;
        }

        public virtual void Dispose()
        {
            _mainChannel?.Dispose();
        }

        public virtual bool RegisterAsMainInstance() 
        {
            // Each failure, including the last, is followed by a 2-second sleep, so a copy that
            // never wins blocks its caller for about 10 seconds before returning false.
            const int attempts = 5;

            for (int i = 0; i < attempts; i++)
            {
                if (RegisterIpcChannel(i))
                {
                    return true;
                }

                // If registration fails, wait a bit and retry.
                // Another instance may be shutting down.
                Thread.Sleep(TimeSpan.FromSeconds(2));
            }

            Log.Logger.Error("Couldn't register IPC channel (giving up).");

            return false;
        }

        /// <summary>
        /// Listens on NamedPipe channel <seealso cref="IpcChannelName"/> for messages from other instances.
        /// <see cref="SendMessage"/>
        /// </summary>
        /// <param name="retry"></param>
        /// <returns></returns>
        private bool RegisterIpcChannel(int retry)
        {
            // Create a channel to listen for incoming messages.
            // If this fails, assume that another instance is already running.
            try
            {
                // This constructor throws when another server already holds this pipe name, which
                // is how a second copy finds out that it is not the main instance.
                _mainChannel = new NamedPipeServerStream(IpcChannelName, PipeDirection.In);

                // Not awaited; the loop runs until the pipe is disposed.
                Task.Run(() =>
                {
                    // Disposing the reader at the end also disposes _mainChannel.
                    using (var sr = new StreamReader(_mainChannel))
                    {
                        while (true)
                        {
                            try
                            {
                                if (!_mainChannel.IsConnected)
                                {
                                    _mainChannel.WaitForConnection();
                                }

                                // Only the first line of each connection is handled; ReadLine
                                // returns null when the client closes without sending anything,
                                // and that null is still passed on.
                                var message = sr.ReadLine();

                                // Resolved again for every message rather than cached.
                                DependencyResolver.Get<IUriHandler>().Handle(message);
                            }
                            catch (ObjectDisposedException)
                            {
                                // The channel was disposed with the service; stop listening.
                                return;
                            }
                            catch (Exception ex)
                            {
                                // A failing message is logged and the loop carries on to the next
                                // client.
                                Log.Logger.Error(ex, "Couldn't process a message received on the IPC channel.");
                            }

                            try
                            {
                                // Frees the single pipe instance so that WaitForConnection can
                                // accept the next client.
                                _mainChannel.Disconnect();
                            }
                            catch (InvalidOperationException)
                            {
                                // Not connected (or already disposed); the next wait handles it.
                            }
                        }
                    }
                });

                return true;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Couldn't register IPC channel on the current instance (either it has already been registered, or registration failed). Attempt {attempt}", retry + 1);
            }

            return false;
        }

        /// <summary>
        /// Sends the message to the main instance using a NamedPipe channel <seealso cref="IpcChannelName"/>.
        /// <seealso cref="RegisterIpcChannel"/>
        /// </summary>
        /// <param name="message"></param>
        private void SendMessage(string message)
        {
            // Attempt to connect to the first instance
            // If this fails, it's either the first instance has closed, or the IpcChannelName has been overwritten by another application
            try
            {
                // "." targets the local machine; the write-only direction pairs with the server's
                // read-only end.
                using (var pipeClient = new NamedPipeClientStream(".", IpcChannelName, PipeDirection.Out))
                {
                    // Throws after 15 seconds if no main instance is listening; the catch below
                    // logs that case.
                    pipeClient.Connect(TimeSpan.FromSeconds(15));
                
                    using (var sw = new StreamWriter(pipeClient))
                    {
                        sw.WriteLine(message);
                        sw.Flush();
                        // Blocks until the reader has taken the bytes, so disposing the pipe
                        // cannot cut the message off before the main copy reads it (Windows only:
                        // elsewhere the pipe is a socket, which keeps the flushed bytes for the reader).
                        if (OperatingSystem.IsWindows())
                        {
                            pipeClient.WaitForPipeDrain();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers connect timeouts and write errors alike; the message is then lost.
                Log.Logger.Error(ex, "Couldn't get remote UriHandler object. Main instance may not be running.");
            }
        }

        bool IsRegistrationValid(string schemaDefinition)
        {
            string shellCommandSubkey = GetShellCommandSubkey(schemaDefinition);

            using (var key = Registry.CurrentUser.OpenSubKey(shellCommandSubkey))
            {
                if (key != null)
                {
                    // A missing default value becomes null, which never compares equal to the
                    // launch command, so the keys get rewritten.
                    return 0 == string.Compare(GetLaunchCommand(), key.GetValue(null)?.ToString(), true);
                }
            }

            return false;
        }

        bool UpdateRegistryKeys(string schemaDefinition, string protocolName)
        {
            Logger.Information("AppScheme registration in Windows Registry");
            // Used only for the icon entry; the ", 1" suffix selects icon index 1 inside that
            // file.
            var pathToExecutable = Assembly.GetEntryAssembly().Location;

            var customSchemaDefinition = UriSubkey + schemaDefinition;

            // create custom schema
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.CreateSubKey(customSchemaDefinition);
                // The "URL:" description together with the empty "URL Protocol" value is what
                // makes Windows treat this key as a URL protocol handler.
                key.SetValue(null, "URL:" + protocolName, RegistryValueKind.String);
                key.SetValue("URL Protocol", "", RegistryValueKind.String);
                Logger.Debug("AppScheme registration - created custom schema registry key");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "AppScheme registration - failed to create custom schema executable mapping key");
                // Returning here skips the icon and command steps; the finally block still
                // disposes the key.
                return false;
            }
            finally
            {
                key?.Dispose();
                key = null;
            }

            // register custom schema icon
            RegistryKey iconkey = null;
            try
            {
                iconkey = Registry.CurrentUser.CreateSubKey(customSchemaDefinition + "\\DefaultIcon");
                // Written without an explicit kind, so SetValue stores it as a string.
                iconkey.SetValue(null, pathToExecutable + ", 1");
                Logger.Debug("AppScheme registration - created custom schema icon key");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "AppScheme registration - failed to create custom schema icon key");
                return false;
            }
            finally
            {
                iconkey?.Dispose();
                iconkey = null;
            }

            // register custom schema handler
            RegistryKey shellkey = null;
            try
            {
                // The same path that IsRegistrationValid reads, so a later check compares against
                // this value.
                string shellOpenCommand = GetShellCommandSubkey(schemaDefinition);

                // Key 'shell\open\command', mapped to the app's launcher
                shellkey = Registry.CurrentUser.CreateSubKey(shellOpenCommand);

                // url handler mapping
                string launchCommand = GetLaunchCommand();

                shellkey.SetValue(null, launchCommand, RegistryValueKind.String);
                Logger.Debug("AppScheme registration - created custom schema executable mapping key");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "AppScheme registration - failed to create custom schema executable mapping key");
                return false;
            }
            finally
            {
                shellkey?.Dispose();
                shellkey = null;
            }

            // True only after all three keys have been written.
            return true;
        }

        private string GetShellCommandSubkey(string schemaDefinition)
        {
            // For a scheme "x", this yields UriSubkey followed by "x\shell\open\command".
            return UriSubkey + schemaDefinition + "\\shell\\open\\command";
        }

        private string GetLaunchCommand()
        {
            // With a launcher of C:\App\run.exe this produces "C:\App\run.exe" "%1", and Windows
            // replaces %1 with the URI that was opened.
            return '"' + ShortcutAppLauncher + "\" \"%1\"";
        }
    }
}
