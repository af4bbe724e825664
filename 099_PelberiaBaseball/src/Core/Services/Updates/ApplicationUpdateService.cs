using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common.Services;
using Serilog;
using Velopack.Logging;
using Velopack.Sources;

namespace Pelberia.Baseball.Core.Services.Updates;

/// <summary>
/// The app's update check: the release feed of the update server the settings name (UpdateUrl), read through
/// Velopack's web source for this platform's channel. A release newer than the running version offers its
/// installation page; a check the user asked for also says when this is the latest version or the feed could not be
/// read.
/// </summary>
public sealed class ApplicationUpdateService(INotificationService notifications, IConfigurationProvider configuration) : IApplicationUpdateService
{
    public void StartAutomaticChecks()
    {
    }

    public async Task CheckForUpdatesAsync(bool userInitiated, CancellationToken cancellationToken = default)
    {
        var updateUrl = ConfigurationManager.AppSettings["UpdateUrl"]?.TrimEnd('/') + "/";
        var channel = OperatingSystem.IsWindows() ? "win" : OperatingSystem.IsMacOS() ? "osx" : "linux";
        Velopack.VelopackAsset latest;
        try
        {
            var feed = await new SimpleWebSource(updateUrl).GetReleaseFeed(new NullVelopackLogger(), "Baseball", channel, null, null);
            latest = feed.Assets.MaxBy(a => a.Version);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to check for updates at {UpdateUrl}", updateUrl);
            if (userInitiated)
                await notifications.ShowMessage(Master.VelopackUpdateCheckFailed, Master.CheckForUpdates, MessageButtons.OK, MessageIcon.Error, cancellation: cancellationToken);
            return;
        }

        if (latest != null && new Version(latest.Version.Major, latest.Version.Minor, latest.Version.Patch) > Version.Parse(configuration.CurrentAppVersion))
        {
            if (await notifications.ShowMessage($"{Master.ApplicationUpdate}: {latest.Version}. {Master.VelopackUpdateInstallPagePrompt}", Master.CheckForUpdates,
                    MessageButtons.YesNo, MessageIcon.Question, cancellation: cancellationToken) == true)
                Pelberia.Helpers.OpenInBrowser(updateUrl);
        }
        else if (userInitiated)
        {
            await notifications.ShowMessage(Master.VelopackUpdateLatestVersion, Master.CheckForUpdates, MessageButtons.OK, MessageIcon.Information, cancellation: cancellationToken);
        }
    }
}
