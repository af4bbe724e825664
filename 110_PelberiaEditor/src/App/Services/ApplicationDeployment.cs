/*
 * Reads ClickOnce deployment details from ClickOnce_ environment variables and can relaunch the
 * app through a ClickOnce shortcut. The static IsNetworkDeployed check gates everything:
 * ClickOnce_UpdatedApplicationFullName must first name the editor, and only then is
 * ClickOnce_IsNetworkDeployed parsed. CurrentDeployment hands out an instance only when that check
 * passes. Instance properties reread their variable on every access and return the type's default
 * when it is missing or unparsable. RelaunchWithClickOnceIfRequired hands off to a ClickOnce
 * shortcut found beside the executable when not network deployed, then exits this process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

using DynamicData.Kernel;
using Serilog;

namespace Pelberia.Editor.App.Services;

public sealed class ApplicationDeployment
{
    /// <summary>
    /// Returns at once when already network deployed, or when no shortcut exists at &lt;executable
    /// folder&gt;\ClickOnce\appReference.appref-ms; otherwise it starts that shortcut through the
    /// shell and ends this process with exit code 0.
    /// </summary>
    public static void RelaunchWithClickOnceIfRequired(string[] args)
    {
        const string shortcutAppIdFilePath = @"ClickOnce\appReference.appref-ms";

        if (IsNetworkDeployed)
        {
            return;
        }

        var asmLocation = Assembly.GetEntryAssembly()!.Location;

        var clickOnceShortcutPath = Path.Combine(new DirectoryInfo(asmLocation).Parent!.FullName, shortcutAppIdFilePath);

        // Not launched from ClickOnce
        if (!File.Exists(clickOnceShortcutPath))
        {
            return;
        }

        // Each argument is encoded as UTF-8 and then Base64, so spaces, quotes and commas survive.
        // Base64 output never contains a comma, so the comma-joined list stays splittable: ["a",
        // "b c"] becomes "YQ==,YiBj".
        var base64encodedArgs = args.Select(arg => Convert.ToBase64String(Encoding.UTF8.GetBytes(arg)));

        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(clickOnceShortcutPath, string.Join(",", base64encodedArgs.ToArray()))
                                         {
                                             UseShellExecute = true
                                         });

        Environment.Exit(0);
    }

    private static bool IsGenuineEditorLaunch()
    {
        var updatedAppFullName = Environment.GetEnvironmentVariable("ClickOnce_UpdatedApplicationFullName");
        // Accepts either of two spellings of the application name after "//"; a missing variable
        // yields false.
        return updatedAppFullName is not null &&
               (updatedAppFullName.Contains("//Synergy.Editor") || updatedAppFullName.Contains("//Synergy Editor"));
    }

    private static bool _isNetworkDeployedInitialized;
    private static bool _isNetworkDeployed;

    /// <summary>
    /// When the launch check fails, it returns false without setting the initialized flag, so the
    /// environment is checked again on the next read. Once the check passes, the parsed value is
    /// cached for the process lifetime; text that is not a boolean parses as false.
    /// </summary>
    public static bool IsNetworkDeployed
    {
        get
        {
            if (!_isNetworkDeployedInitialized)
            {
                if (!IsGenuineEditorLaunch())
                {
                    return false;
                }

                bool.TryParse(Environment.GetEnvironmentVariable("ClickOnce_IsNetworkDeployed"), out _isNetworkDeployed);
                _isNetworkDeployedInitialized = true;
            }

            return _isNetworkDeployed;
        }
    }

    private static ApplicationDeployment? _currentDeployment;
    private static bool _currentDeploymentInitialized;

    /// <summary>
    /// Caches its first result, whether that is an instance or null.
    /// </summary>
    public static ApplicationDeployment? CurrentDeployment
    {
        get
        {
            if (!_currentDeploymentInitialized)
            {
                _currentDeployment = IsNetworkDeployed ? new ApplicationDeployment() : null;
                _currentDeploymentInitialized = true;
            }

            return _currentDeployment;
        }
    }

    public Uri? ActivationUri
    {
        get
        {
            var activationUriString = Environment.GetEnvironmentVariable("ClickOnce_ActivationUri");
            Uri.TryCreate(activationUriString, UriKind.Absolute, out var activationUri);
            
            return activationUri;
        }
    }

    public Version CurrentVersion
    {
        get
        {
            var currentVersionString = Environment.GetEnvironmentVariable("ClickOnce_CurrentVersion");
            // A missing or malformed value leaves currentVersion null, and that null is returned;
            // the other Version and Uri properties behave the same way.
            Version.TryParse(currentVersionString, out var currentVersion);

            return currentVersion;
        }
    }

    public string? DataDirectory => Environment.GetEnvironmentVariable("ClickOnce_DataDirectory");
    
    /// <summary>
    /// Collects ClickOnce_ActivationData_0, _1 and so on in order, stopping at the first missing
    /// index, so a gap hides every later entry; with none set the result is empty.
    /// </summary>
    public static string[] GetApplicationActivationData()
    {
        var activationData = new List<string>();
        var index = 0;

        while (true)
        {
            var arg = Environment.GetEnvironmentVariable($"ClickOnce_ActivationData_{index}");

            if (arg is null)
            {
                break;
            }

            activationData.Add(arg);
            index++;
        }

        return activationData.AsArray();
    }
    
    public bool IsFirstRun
    {
        get
        {
            var isFirstRunString = Environment.GetEnvironmentVariable("ClickOnce_IsFirstRun");
            bool.TryParse(isFirstRunString, out var isFirstRun);
            return isFirstRun;
        }
    }

    public DateTime TimeOfLastUpdateCheck
    {
        get
        {
            var timeOfLastUpdateCheckString = Environment.GetEnvironmentVariable("ClickOnce_TimeOfLastUpdateCheck");
            // Parsed with the current culture; a failed parse returns DateTime.MinValue.
            DateTime.TryParse(timeOfLastUpdateCheckString, out var timeOfLastUpdateCheck);
            return timeOfLastUpdateCheck;
        }
    }

    public string? UpdatedApplicationFullName => Environment.GetEnvironmentVariable("ClickOnce_UpdatedApplicationFullName");

    public Version UpdatedVersion
    {
        get
        {
            var updatedVersionString = Environment.GetEnvironmentVariable("ClickOnce_UpdatedVersion");
            Version.TryParse(updatedVersionString, out var updatedVersion);
            return updatedVersion;
        }
    }

    public Uri UpdateLocation
    {
        get
        {
            var updateLocationString = Environment.GetEnvironmentVariable("ClickOnce_UpdateLocation");
            Uri.TryCreate(updateLocationString, UriKind.Absolute, out var updateLocation);
            return updateLocation;
        }
    }

    public Version LauncherVersion
    {
        get
        {
            var launcherVersionString = Environment.GetEnvironmentVariable("ClickOnce_LauncherVersion");
            Version.TryParse(launcherVersionString, out var launcherVersion);
            return launcherVersion;
        }
    }
}
