using System;
using System.Diagnostics;
using Pelberia.Editor.Communication.Services;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.App.Services;

/// <summary>
/// The app scheme of the Windows layer: the scheme named in the configuration is registered for the
/// current user in the registry, links reach the running copy through a named pipe per user.
/// </summary>
public class CustomAppSchemeService(AppConfigurationService appConfiguration) : NamedPipeAppSchemeServiceBase
{
    protected override string UriSubkey => @"Software\Classes\";

    protected override string CustomUriScheme => appConfiguration.CustomUriScheme;

    protected override string AppSchemeProtocolName => Constants.AppScheme.ProtocolName;

    protected override string IpcChannelName => "IpcChannel.Editor." + Environment.UserName;

    protected override string ShortcutAppLauncher => Process.GetCurrentProcess().MainModule!.FileName;

    public override void EnsureCustomSchemeAssociation()
    {
        // The association lives in the Windows registry; elsewhere there is none to make.
        if (OperatingSystem.IsWindows())
        {
            base.EnsureCustomSchemeAssociation();
        }
    }
}
