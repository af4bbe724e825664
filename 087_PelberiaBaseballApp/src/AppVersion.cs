/*
 * Reads the entry build's informational version string once into AppVersion.Current and splits it
 * with a regular expression into base version, build number, release type, build configuration and
 * build date. Parsing runs from the constructor, so every property is set before the instance is
 * visible. The title properties mix these values with the application name from assembly
 * attributes and the web client base address from the configuration provider resolved through
 * App.GetInstance. A string that does not match the full pattern still gives a base version, but
 * the other parsed values stay at their defaults.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App;

public class AppVersion
{
    /// <summary>
    /// Matches strings like "2.1.0-build17-Beta-Release-&lt;yyyyMMdd digits&gt;+&lt;40-character
    /// commit&gt;"; the 500 ms timeout makes a slow match throw RegexMatchTimeoutException rather
    /// than block.
    /// </summary>
    private static readonly Regex _buildNumberRegex = new(@"^(?<BaseVersion>\d+.\d+.\d+)-build(?<Build>\d+)-(?<ReleaseType>\w+)-(?<BuildConfig>\w+)-(?<BuildTime>\d+)\+(?<Commit>\w{40})", RegexOptions.None, TimeSpan.FromMilliseconds(500));

    public const string ProductionReleaseType = "Production";

    /// <summary>
    /// Built once, when the type is first used, from the informational version of the executing
    /// assembly.
    /// </summary>
    public static AppVersion Current { get; } = new AppVersion();

    private AppVersion() :
        this(
            Assembly.GetExecutingAssembly()
                .GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion)
    {
    }

    private AppVersion(string versionString)
    {
        VersionString = versionString;
        ParseVersionString();
    }

    public string BaseVersion { get; private set; }

    public int Build { get; private set; }

    public string ReleaseType { get; private set; }

    public string BuildConfig { get; private set; }

    public DateTime BuildTime { get; private set; }

    public string VersionString { get; private set; }

    public static AppVersion Parse(string versionString)
    {
        return new AppVersion(versionString);
    }

    public override string ToString()
    {
        return VersionString;
    }

    public Version AsVersion
    {
        get
        {
            return Version.TryParse($"{BaseVersion}.{Build}", out var version) ? version : null;
        }
    }

    private bool IsProductionBuild
    {
        get
        {
            return true;
        }
    }

    internal string ApplicationName
    {
        get
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            var applicationName = entryAssembly?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title
                ?? entryAssembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product
                ?? "Pelberia Baseball (Unknown)";

            // The provider must be resolvable here; the "Baseball" to "Softball" swap applies to
            // every occurrence of the word in the name.
            var configProvider = App.GetInstance<Pelberia.Baseball.Core.Services.IConfigurationProvider>();
            if (!configProvider.IsBaseball)
            {
                applicationName = applicationName.Replace("Baseball", "Softball");
            }

            return applicationName;
        }
    }

    public string BaseAddress
    {
        get
        {
            return App.GetInstance<Pelberia.Baseball.Core.Services.IConfigurationProvider>().SynergyWebClientBaseAddress
                .Replace("https://", "")
                .Replace("http://", "")
                .Replace("{0}-", "")
                .Replace("{0}", "")
                .TrimEnd('/');
        }
    }

    public string ToVersionTitle
    {
        get
        {
            var applicationName = ApplicationName;
            var baseAddress = BaseAddress;
            // An address starting with "." comes from a "{0}." placeholder that BaseAddress
            // removed.
            var specialEnvironment = baseAddress.Contains("/production") || baseAddress.Contains("/green") || baseAddress.StartsWith(".");
            if (!(IsProductionBuild && specialEnvironment))
            {
                if (specialEnvironment)
                {
                    // Drops the first character, so ".host" becomes "host".
                    baseAddress = baseAddress.Substring(1);
                }
                if (applicationName.EndsWith(")"))
                {
                    // Puts the address inside an existing parenthesis, e.g. "Pelberia Baseball
                    // (Unknown)" becomes "Pelberia Baseball (Unknown - host)".
                    applicationName = applicationName.Insert(applicationName.Length - 1, " - " + baseAddress);
                }
                else
                {
                    applicationName = applicationName + " (" + baseAddress + ")";
                }
            }

            return applicationName;
        }
    }

    public string ToVersionTitleFull
    {
        get
        {
            // When AsVersion is null, the title ends in a single trailing space.
            var fullTitle = ToVersionTitle + " " + AsVersion?.ToString();
            if (!IsProductionBuild)
            {
                fullTitle = fullTitle + ", " + Master.BuildDate + ": " + BuildTime.ToLocalTime().ToString("d", CultureInfo.CurrentCulture);
            }
            return fullTitle;
        }
    }

    public static string GetAssemblyNameWithReleaseType(string? releaseType)
    {
        var applicationName = Assembly.GetEntryAssembly().GetName().Name;
        // Outside macOS, or for a production release, the entry assembly name is returned
        // unchanged; otherwise "NetCoreApp" in it is replaced by the release type, or by "Unknown"
        // when that is null or empty.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) && releaseType != ProductionReleaseType)
        {
            applicationName = applicationName.Replace("NetCoreApp", string.IsNullOrEmpty(releaseType) ? "Unknown" : releaseType);
        }
        return applicationName;
    }

    public string AssemblyNameWithReleaseType { get; private set; }

    private void ParseVersionString()
    {
        var results = _buildNumberRegex.Match(VersionString);
        if (!results.Success)
        {
            // A build without the CI version string (e.g. "1.0.0+commit" of a local build) keeps
            // only its leading version; every other property keeps its default.
            BaseVersion = Regex.Match(VersionString, @"^\d+\.\d+\.\d+").Value is { Length: > 0 } baseVersion ? baseVersion : "0.0.0";
            return;
        }

        // Each group is copied only when it captured, and the build number and date only when they
        // also parse.
        if (results.Groups["BaseVersion"].Success)
        {
            BaseVersion = results.Groups["BaseVersion"].Value;
        }

        if (results.Groups["Build"].Success && int.TryParse(results.Groups["Build"].Value, out int build))
        {
            Build = build;
        }

        if (results.Groups["ReleaseType"].Success)
        {
            ReleaseType = results.Groups["ReleaseType"].Value;
        }

        if (results.Groups["BuildConfig"].Success)
        {
            BuildConfig = results.Groups["BuildConfig"].Value;
        }

        // The eight digits are read as a UTC calendar day.
        if (results.Groups["BuildTime"].Success && DateTime.TryParseExact(results.Groups["BuildTime"].Value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var buildTime))
        {
            BuildTime = buildTime;
        }

        // Set only after a full match, so a string that fails the pattern leaves this null.
        AssemblyNameWithReleaseType = GetAssemblyNameWithReleaseType(ReleaseType);
    }
}
