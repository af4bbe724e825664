/*
 * Builds and shows the release-notes list for whichever app variant is running. The constructor
 * works out a variant key such as "Baseball-Beta" from configuration. It then fills a static map
 * of variant to version to resource name, adding the running version under "Current" before the
 * fixed table entries. Each time IsVisible turns true, the variant's list is loaded from resources
 * newest first, with the running version moved to the top and selected. The loaded list is reused
 * on later showings until a culture change clears it, so the text is then fetched again in the new
 * language.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Configuration;
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// Holds visibility, the ordered version list and the selected entry, plus commands to close the
/// view and open the support page.
/// </summary>
public sealed class ReleaseNotesViewModel : Pelberia.Common.ViewModelBase
{
    private readonly IConfigurationProvider _configurationProvider;
    private bool _isVisible;
    private string _title;
    /// <summary>
    /// The entry the view shows; reset to the first list entry every time the view is shown.
    /// </summary>
    private KeyValuePair<Version, string> _selectedVersion;
    /// <summary>
    /// Keyed first by variant ("Baseball-MLB"), then by parsed Version, giving the resource name
    /// that holds that version's text. It is static, so every instance reads and writes the same
    /// map, and the constructor fills it before any showing can read it.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<Version, string>> ReleaseNotesMap = new();

    /// <summary>
    /// Serves only as a holder of string constants whose values equal their own names, so
    /// ReleaseType.Beta is "Beta". Configuration values are compared against these with
    /// case-sensitive equality.
    /// </summary>
    private struct ReleaseType
    {
        /// <summary>
        /// Production is also the fallback type when configuration gives an unrecognised value.
        /// </summary>
        public const string Production = nameof(Production);
        public const string MLB = nameof(MLB);
        public const string Beta = nameof(Beta);
    }

    // Maintain old release notes here.
    private static readonly Dictionary<string, List<(string App, string Version)>> ReleaseTypeMappings = new()
    {
        {
            "V1",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.9" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.27" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.26" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.12" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.18" },
            }
        },
        {
            "V2",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.10" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.29" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.28" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.13" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.19" },
            }
        },
        {
            "V3",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.11" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.37" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.38" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.14" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.27" },
            }
        },
        {
            "V4",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.12" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.40" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.39" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.15" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.28" },
            }
        },
        {
            "V5_Baseball",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.16" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.42" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.43" },
            }
        },
        {
            "V5_Softball",
            new()
            {
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.19" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.29" },
            }
        },
        {
            "V6_Baseball",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.17" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.45" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.44" },
            }
        },
        {
            "V6_Softball",
            new()
            {
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.20" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.30" },
            }
        },
        {
            "V7",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.18" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.47" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.46" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.21" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.31" },
            }
        },
        {
            "V8",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.19" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.49" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.48" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.22" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.32" },
            }
        },
        {
            "V9",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.8.20" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.8.51" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.8.50" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.1.23" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.1.33" },
            }
        },
        {
            "V10_Baseball",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.75" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.75" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.75" },
            }
        },
        {
            "V10_Softball",
            new()
            {
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.75" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.75" },
            }
        },
        {
            "V11",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.111" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.111" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.111" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.111" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.111" },
            }
        },
        {
            "V12",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.226" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.226" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.226" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.226" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.226" },
            }
        },
        {
            "V13",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.281" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.281" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.281" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.281" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.281" },
            }
        },
        {
            "V14_Baseball",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.330" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.330" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.330" },
            }
        },
        {
            "V14_Softball",
            new()
            {
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.330" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.330" },
            }
        },
        {
            "V15_Baseball",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.375" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.375" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.375" },
            }
        },
        {
            "V15_Softball",
            new()
            {
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.375" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.375" },
            }
        },
        {
            "V16",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.407" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.407" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.407" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.407" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.407" },
            }
        },
        {
            "V17",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.449" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.449" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.449" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.449" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.449" },
            }
        },
        {
            "V18",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.541" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.541" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.541" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.541" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.541" },
            }
        },
        {
            "V19",
            new()
            {
                { nameof(Baseball) + "-" + ReleaseType.Production, "2.0.9.555" },
                { nameof(Baseball) + "-" + ReleaseType.MLB, "2.0.9.555" },
                { nameof(Baseball) + "-" + ReleaseType.Beta, "2.0.9.555" },
                { nameof(Softball) + "-" + ReleaseType.Production, "1.0.2.555" },
                { nameof(Softball) + "-" + ReleaseType.Beta, "1.0.2.555" },
            }
        }
    };

    /// <summary>
    /// nameof on these constants yields "Baseball" and "Softball", which are the prefixes used
    /// throughout the table above.
    /// </summary>
    private const string Baseball = nameof(Baseball);
    private const string Softball = nameof(Softball);
    private const string BaseballSupportUrl = "https://support.vendor.example/articles/baseball-release-notes";
    private const string SoftballSupportUrl = "https://support.vendor.example/articles/softball-release-notes";

    public ReleaseNotesViewModel(IConfigurationProvider configurationProvider, ILocalizationStateProvider localizationStateProvider)
    {
        CommonContract.RequiresArgumentNotNull(configurationProvider != null, nameof(configurationProvider));
        CommonContract.RequiresArgumentNotNull(localizationStateProvider != null, nameof(localizationStateProvider));

        _configurationProvider = configurationProvider;
        // Hiding the view only flips IsVisible; the loaded list stays cached for the next showing.
        CloseReleaseNotesCommand = ReactiveCommandFactory.Create(() => IsVisible = false);
        OpenSupportSiteCommand = ReactiveCommandFactory.Create(OnOpenSupportSite);
        VersionInfo = new ObservableCollection<KeyValuePair<Version, string>>();

        // When the culture changes, these need to be cleared so they can be recalcualted prior to being shown
        localizationStateProvider.CurrentCultureChanged
            .Listen(this, OnCurrentCultureChanged);

        // Both branches give the constant's name ("Baseball" or "Softball"). These must match the
        // nameof(Baseball) and nameof(Softball) prefixes in ReleaseTypeMappings, or no table entry will ever match the
        // running variant.
        string appName = _configurationProvider.IsBaseball ? nameof(Baseball) : nameof(Softball);
        // Compared exactly against the ReleaseType constants in GetAppVariant; anything else falls
        // back to Production.
        string releaseType = configurationProvider.ReleaseType;

        // For example, IsBaseball true with ReleaseType "MLB" gives "Baseball-MLB", and IsBaseball
        // false with "Gamma" gives "Softball-Production".
        string currentAppVariant = GetAppVariant(releaseType, appName);
        string currentAppVersion = configurationProvider.CurrentAppVersion;

        // Runs before the visibility subscription below is set up. That guarantees ReleaseNotesMap
        // has an entry for this variant, holding at least the running version, by the time
        // GetVersionInfo indexes it.
        CreateReleaseNotesMap(currentAppVersion, currentAppVariant);

        // WhenAnyValue emits the current value at once, but the initial false is filtered out.
        // Because RaiseAndSetIfChanged raises only on change, the list is refreshed only on a
        // false-to-true transition, not on every assignment of true.
        this
            .WhenAnyValue(_ => _.IsVisible)
            .Where(a => a)
            .Subscribe(a => GetVersionInfo(currentAppVariant, currentAppVersion));
    }

    /// <summary>
    /// Loads the version list on demand and selects its top entry. The map lookup cannot miss,
    /// because the constructor added the running version under this same variant key.
    /// </summary>
    private void GetVersionInfo(string variant, string currentAppVersion)
    {
        // if we have an cached information we assume it's the latest
        if (VersionInfo.Count == 0)
        {
            var orderedDictionary = ReleaseNotesMap[variant]
                .OrderByDescending(x => x.Key)
                .Select(x => new KeyValuePair<Version, string>(x.Key, Resources.Core.ReleaseNotes.ResourceManager.GetString(x.Value)!));

            foreach (var kvp in orderedDictionary)
            {
                VersionInfo.Add(kvp);
            }

            // make sure the active version gets pulled to the top
            Version currentVersion = Version.Parse(currentAppVersion);
            int currentVersionIndex = VersionInfo.IndexOf(s => s.Key == currentVersion);

            // An index of zero means the entry is already on top, so only a positive index needs
            // moving.
            if (currentVersionIndex > 0)
            {
                VersionInfo.Move(currentVersionIndex, 0);
            }
        }

        // The list holds at least the running version's entry, so there is always an element at
        // index zero.
        SelectedVersion = VersionInfo[0];
    }
    /// <summary>
    /// Filled once per culture by GetVersionInfo and emptied by OnCurrentCultureChanged; being
    /// observable, the view sees both the additions and the reorder.
    /// </summary>
    public ObservableCollection<KeyValuePair<Version, string>> VersionInfo { get; }
    public IReactiveCommand CloseReleaseNotesCommand { get; }
    public IReactiveCommand OpenSupportSiteCommand { get; }

    public bool IsVisible
    {
        get => _isVisible;
        set => this.RaiseAndSetIfChanged(ref _isVisible, value);
    }

    public KeyValuePair<Version, string> SelectedVersion
    {
        get => _selectedVersion;
        set => this.RaiseAndSetIfChanged(ref _selectedVersion, value);
    }

    public string Title
    {
        get => _title;
        set => this.RaiseAndSetIfChanged(ref _title, value);
    }

    private void OnOpenSupportSite()
    {
        // UseShellExecute lets the operating system open the address with its default handler;
        // without it, Process.Start would try to run the address as a program. The Baseball or
        // Softball page is chosen by the same IsBaseball flag that picked the variant.
        Process.Start(new ProcessStartInfo(_configurationProvider.IsBaseball ? BaseballSupportUrl : SoftballSupportUrl) { UseShellExecute = true });
    }

    private void OnCurrentCultureChanged()
    {
        // Emptying the list makes the next showing rebuild it, so the resource strings are read
        // again in the new culture.
        VersionInfo.Clear();
    }

    /// <summary>
    /// Joins the app prefix and release type with a hyphen, producing the same key format that the
    /// table builds with its "-" concatenation.
    /// </summary>
    private static string GetAppVariant(string releaseType, string prefix)
    {
        string appVersion;

        if (releaseType == ReleaseType.Production || releaseType == ReleaseType.MLB || releaseType == ReleaseType.Beta)
        {
            appVersion = prefix + '-' + releaseType;
        }
        else
        {
            // if for some unknown reason our release type gets corrupted, assume Production to avoid errors in GetVersionInfo
            appVersion = prefix + '-' + ReleaseType.Production;
        }

        return appVersion;
    }

    /// <summary>
    /// Adds or overwrites a single version's resource name under a variant, creating the variant's
    /// inner dictionary on first use. A later call for the same variant and version replaces the
    /// earlier name.
    /// </summary>
    private static void AddToMap(string prodVariant, string mapFrom, string mapTo)
    {
        // Versions are parsed here so that the ordering and the match against the running version
        // both compare numerically.
        var version = Version.Parse(mapFrom);

        if (!ReleaseNotesMap.TryGetValue(prodVariant, out var versionMap))
        {
            versionMap = new Dictionary<Version, string>();
            ReleaseNotesMap[prodVariant] = versionMap;
        }

        versionMap[version] = mapTo;
    }

    private void CreateReleaseNotesMap(string currentAppVersion, string currentAppVariant)
    {
        const string releaseMapVersionString = "Current";

        AddToMap(currentAppVariant, currentAppVersion, releaseMapVersionString);

        foreach (var keyPair in ReleaseTypeMappings)
        {
            foreach (var val in keyPair.Value)
            {
                // Table entries are filed under their own variant, whatever variant is running, so
                // the map holds lists for every variant. Only the running variant's list is ever
                // read.
                AddToMap(val.App, val.Version, keyPair.Key);
            }
        }
    }
}

/// <summary>
/// Lets the release-type table list each app and version pair as { app, version }.
/// </summary>
internal static class ReleaseTypeMappingsExtensions
{
    /// <summary>
    /// List&lt;T&gt;.Add takes one tuple, so collection-initializer braces with two items need this
    /// two-argument overload. C# resolves Add in initializers through extension methods as well as
    /// instance methods.
    /// </summary>
    public static void Add(this List<(string App, string Version)> list, string app, string version) => list.Add((app, version));
}
