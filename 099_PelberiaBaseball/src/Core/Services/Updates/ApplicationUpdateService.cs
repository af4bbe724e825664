using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Core.Services.Updates;

/// <summary>
/// The app's updates come through Sparkle, which runs on macOS only and stays behind that check;
/// on the other platforms there is no update feed to ask, so a check finds nothing to install.
/// </summary>
public sealed class ApplicationUpdateService : IApplicationUpdateService
{
    public void StartAutomaticChecks()
    {
    }

    public Task CheckForUpdatesAsync(bool userInitiated, CancellationToken cancellationToken = default) => Task.CompletedTask;
}
