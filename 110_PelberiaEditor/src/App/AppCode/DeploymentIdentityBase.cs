using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Editor.App.Services;

namespace Pelberia.Client.Communication.Services;

/// <summary>
/// How the running copy was started: through its ClickOnce shortcut (an appref-ms file whose text
/// is "deployment uri#application identity") or as a plain executable.
/// </summary>
public abstract class DeploymentIdentityBase
{
    public enum EntryType
    {
        Executable,
        ClickOnceShortcut
    }

    private const string ShortcutFilePath = @"ClickOnce\appReference.appref-ms";

    /// <summary>
    /// The deployment provider of the ClickOnce shortcut; null for a plain executable.
    /// </summary>
    public static string DeploymentUri { get; private set; }

    public EntryType Type { get; private set; } = EntryType.Executable;

    /// <summary>
    /// The application identity of the shortcut.
    /// </summary>
    public string AppId { get; private set; }

    /// <summary>
    /// The whole shortcut text, as the uninstall entry of the install carries it under ShortcutAppId.
    /// </summary>
    public string ShortcutAppId { get; private set; }

    /// <summary>
    /// The launcher, relative to the folder above the executable's.
    /// </summary>
    protected abstract string AppLauncherFilePath { get; }

    protected static Task<T> Initialize<T>(Func<T> create) where T : DeploymentIdentityBase
    {
        return Task.Run(() =>
        {
            var identity = create();
            identity.Load();
            return identity;
        });
    }

    private void Load()
    {
        try
        {
            if (!ApplicationDeployment.IsNetworkDeployed)
            {
                return;
            }

            var root = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!).Parent!.FullName;
            var shortcut = Path.Combine(root, ShortcutFilePath);
            if (!File.Exists(shortcut) || !File.Exists(Path.Combine(root, AppLauncherFilePath)))
            {
                return;
            }

            var text = File.ReadAllText(shortcut).Trim('\0', ' ', '\r', '\n', '\uFEFF');
            var parts = text.Split('#', 2);
            if (parts.Length != 2)
            {
                return;
            }

            DeploymentUri = parts[0];
            AppId = parts[1];
            ShortcutAppId = text;
            Type = EntryType.ClickOnceShortcut;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to read the deployment identity");
        }
    }
}
