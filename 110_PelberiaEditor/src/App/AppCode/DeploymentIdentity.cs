/*
 * Supplies the app's deployment identity as one lazily created instance: the first await of
 * Current runs the base Initialize with the private constructor.
 */
using Serilog;
using Pelberia.Client.Communication.Services;
using Pelberia.Editor.Infrastructure.Utilities;
using System.Threading.Tasks;

namespace Pelberia.Editor.App.AppCode;

internal sealed class DeploymentIdentity : DeploymentIdentityBase
{
    public static Task<DeploymentIdentity> Current => _instance.Value;

    protected override string AppLauncherFilePath => @"ClickOnce\launcher.exe";

    private DeploymentIdentity()
    {
    }

    private static AsyncLazy<DeploymentIdentity> _instance = new(() => Initialize<DeploymentIdentity>(() => new DeploymentIdentity()));
}
