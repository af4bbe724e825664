/*
 * Feeds macOS file and URL activations into the named-pipe scheme handling of the base class. The
 * channel name ends with the current user name, so each account gets its own channel.
 */
using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Pelberia.Editor.Avalonia.Communication;

namespace Pelberia.Editor.Avalonia.Mac.Services
{

    public class CustomAppSchemeService : NamedPipeAppSchemeServiceBase
    {
        protected override string IpcChannelName => "IpcChannel.Editor." + Environment.UserName;

        public override void EnsureCustomSchemeAssociation()
        {
            // Requires the application to expose IActivatableLifetime; each call adds another
            // handler.
            var activableLifetime = (Application.Current.TryGetFeature(typeof(IActivatableLifetime)) as IActivatableLifetime)!;
            activableLifetime.Activated += (sender, args) =>
            {
                // Each opened file is passed on as its path and a protocol launch as its full URI;
                // other activation kinds are ignored.
                switch (args)
                {
                    case FileActivatedEventArgs fileActivatedEventArgs:
                        foreach (var fileActivatedEventArgsFile in fileActivatedEventArgs.Files)
                        {
                            HandleMessage(fileActivatedEventArgsFile.Path.ToString());
                        }
                        break;
                    case ProtocolActivatedEventArgs protocolActivatedEventArgs:
                        HandleMessage(protocolActivatedEventArgs.Uri.ToString());
                        break;
                }
            };
        }
    }
}
