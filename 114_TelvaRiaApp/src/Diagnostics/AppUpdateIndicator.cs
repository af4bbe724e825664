/*
 * Reports only when the first line of AppVersion.txt in the PdcServerPath folder parses as a
 * version of at least 1.0.20. All other reporting behaviour comes from
 * SynergyProcessDiagnosticReporter.
 */
namespace TelvaRia.App.Diagnostics;

using System.Reactive.Concurrency;

public class AppUpdateIndicator(IAppTargets appTargets, IProcessTracker processTracker, IClientLog clientLog, IScheduler? subscribeOn, IScheduler? observeOn) : SynergyProcessDiagnosticReporter(appTargets, processTracker, clientLog, subscribeOn, observeOn)
{
    public override int SortOrder => 99;
    public override bool IsReporting
    {
        get
        {
            var minVersion = new Version(1, 0, 20);
            var appVersionFilePath = Path.Combine(appTargets.PdcServerPath, "AppVersion.txt");
            if (File.Exists(appVersionFilePath))
            {
                var version = File.ReadLines(appVersionFilePath).FirstOrDefault();
                System.Version.TryParse(version, out var appVersion);
                return appVersion != null ? appVersion >= minVersion : false;
            }
            else
                return false;
        }
    }
}
