using System;
using Serilog;
using Pelberia.Client;
using Pelberia.Editor.Services.Interfaces;
using Foundation;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class BuildCheckService
{
    private const string SUFeedURL = "SUFeedURL";
    private const string CFBundleVersion = "CFBundleVersion";
    private const string CFBundleShortVersionString = "CFBundleShortVersionString";

    private readonly IApplication _application;

    public BuildCheckService(IApplication application)
    {
        _application = application;
    }

    /// <summary>
    /// Checks if the application is running on the wrong architecture for the current Mac machine
    /// </summary>
    /// <returns><c>true</c> for x64 builds running on ARM64 Mac, <c>false</c> for ARM64 builds on ARM64 or x64 builds on x64</returns>
    public bool IsWrongArchitecture()
    {
        return !IsArmArchitecture() && PlatformHelper.IsAppleM1Processor();
    }

    private bool IsArmArchitecture()
    {
        return _application.SystemInfo.RuntimeArchitecture == RuntimeArchitecture.Arm;
    }

    /// <summary>
    /// Changes only the info dictionary held in memory; Info.plist on disk is not written. The
    /// short version becomes a phrase, not a number.
    /// </summary>
    public void TruncateVersion()
    {
        var newBundleVersion = new NSString("1.0.0.0");
        var newShortVersion = new NSString("an unoptimized version");

        var bundle = NSBundle.MainBundle;
        var infoDictionary = bundle.InfoDictionary;

        infoDictionary.SetValueForKey(newShortVersion, new NSString(CFBundleShortVersionString));
        infoDictionary.SetValueForKey(newBundleVersion, new NSString(CFBundleVersion));
        
        Log.Information("Architecture mismatch detected. Updated CFBundleVersion to {NewVersion}", newBundleVersion.ToString());
    }
    
    /// <summary>
    /// Rewrites the SUFeedURL to match the appropriate architecture since that doesn't change based on the
    /// architecture of the build.
    /// Returns the updated string, or null if it is not set.
    /// </summary>
    /// <returns>Updated URL string, or <c>null</c> if the feed URL is not set.</returns>
    public string FixUpdatePath()
    {
        // Returns null when the key is absent or its value is not a string, and nothing is written
        // then.
        if (NSBundle.MainBundle.InfoDictionary[SUFeedURL] is NSString currentUrl)
        {
            // The match ignores case and requires slashes on both sides: ".../X64/appcast.xml"
            // becomes ".../arm64/appcast.xml". A URL without that segment is still written back,
            // logged and returned unchanged.
            var updatedUrl = new NSString(currentUrl.ToString().Replace("/x64/", "/arm64/", StringComparison.OrdinalIgnoreCase));
            NSBundle.MainBundle.InfoDictionary.SetValueForKey(updatedUrl, new NSString(SUFeedURL));
            Log.Information("Architecture mismatch detected. Updated SUFeedURL to {NewUrl}", updatedUrl.ToString());
            return updatedUrl.ToString();
        }

        return null;
    }
}
