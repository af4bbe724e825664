/*
 * Builds display names for spray charts and tabs from a data filter, the main player's name and
 * localized resource strings. Default chart names start with the player name, add the distinct
 * selected season ids, and then describe the opponents and other selected player groups with
 * singular or plural type labels from either the current or the legacy resource set. Tab names use
 * the first selected season or the player type. Duplicate names scan existing chart names for
 * numbered copies, and new tab and chart names join the current year to a resource label. Only
 * GetDuplicateChartName uses the injected localization service.
 */
using System.Text;
using System.Text.RegularExpressions;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using MasterTranslations = Pelberia.Baseball.Resources.Core.Master;
using MultiGameTranslations = Pelberia.Baseball.Resources.Core.MultiGame;

namespace Pelberia.Baseball.Core.Services;

public sealed class ZoneSprayChartNamingService : IZoneSprayChartNamingService
{
    /// <summary>
    /// Used only to format the final duplicate name; every other name is built directly from
    /// resource strings.
    /// </summary>
    private readonly ILocalizationService _localization;

    public ZoneSprayChartNamingService(ILocalizationService localization)
    {
        // Fails at construction so GetDuplicateChartName never meets a null service.
        ArgumentNullException.ThrowIfNull(localization);

        _localization = localization;
    }

    /// <inheritdoc />
    public string GetDefaultChartName(DataFilter filter, string mainPlayerName)
        => GetDefaultChartNameInternal(filter, mainPlayerName);

    /// <inheritdoc />
    public string GetDefaultLegacyChartName(DataFilter filter, string mainPlayerName)
        => GetDefaultChartNameInternal(filter, mainPlayerName, true);

    /// <summary>
    ///     Checks if the chart can be named using the main player filter.
    /// </summary>
    /// <param name="filter">The data filter to use.</param>
    /// <param name="mainPlayerName">The name of the main player.</param>
    /// <returns>A value indicating if the chart can be named using the main player filter.</returns>
    private static bool CanNameFromMainPlayerFilter(DataFilter filter, string mainPlayerName)
    {
        // A null filter, a null main player filter or a blank name all mean no default name can be
        // built, which callers turn into an empty string.
        if (filter?.MainPlayerFilter is null || string.IsNullOrWhiteSpace(mainPlayerName))
        {
            return false;
        }

        PlayerFilter mainPlayerFilter = filter.MainPlayerFilter;
        // A player id is enough on its own; otherwise league, season and team must all be set, so
        // having two of the three still returns false.
        if (!mainPlayerFilter.PlayerId.IsEmpty)
        {
            return true;
        }

        if (!mainPlayerFilter.LeagueId.IsEmpty && !mainPlayerFilter.SeasonId.IsEmpty && !mainPlayerFilter.TeamId.IsEmpty)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    ///     Generates a default chart name.
    /// </summary>
    /// <param name="filter">The data filter to use.</param>
    /// <param name="mainPlayerName">The name of the main player.</param>
    /// <param name="isLegacyMode">A value indicating if we should generate the chart name for pre-1.4.10.0 charts.</param>
    /// <returns>The default chart name, or <see cref="string.Empty"/> if a default name cannot be generated.</returns>
    private static string GetDefaultChartNameInternal(DataFilter filter, string mainPlayerName, bool isLegacyMode = false)
    {
        // Unlike GetDefaultTabName, a null filter throws here rather than giving an empty name.
        if (filter == null)
        {
            throw new ArgumentNullException(nameof(filter));
        }

        if (!CanNameFromMainPlayerFilter(filter, mainPlayerName))
        {
            return string.Empty;
        }

        return GenerateChartNameFromPlayer(filter, mainPlayerName, isLegacyMode);
    }

    private static string GenerateChartNameFromPlayer(DataFilter filter, string mainPlayerName, bool isLegacyMode)
    {
        StringBuilder chartName = new();
        chartName.Append(mainPlayerName);

        if (filter.PlayerSeasonsFilter.Selected.Any())
        {
            // Repeated season ids collapse, so selected seasons with ids 5, 5 and 7 append "
            // (5,7)" in selection order.
            uint[] seasonNumbers = filter.PlayerSeasonsFilter.Selected.Select(s => s.Season.Iid).Distinct().ToArray();
            string seasonOrSeasonsString = string.Join(",", seasonNumbers);
            chartName.Append($" ({seasonOrSeasonsString})");
        }

        PlayerFilterType mainPlayerType = filter.MainPlayerFilter.PlayerType;
        // Only hitters, pitchers and catchers are named against an opponent group; any other type,
        // including None, goes to the else branch and gets its own type label in parentheses.
        if (mainPlayerType == PlayerFilterType.Pitcher || mainPlayerType == PlayerFilterType.Hitter ||
            mainPlayerType == PlayerFilterType.Catcher)
        {
            chartName.Append($" {MasterTranslations.Vs} ");

            string[] opponentNames = GetOpponentNames(filter);
            // Hitters face pitchers, while pitchers and catchers face hitters, which matches the
            // filter type that GetOpponentNames reads.
            PlayerFilterType mainPlayerOpponentType = GetOpponent(mainPlayerType);
            // Zero opponents also count as plural, so the empty case reads as the all-word
            // followed by a plural label.
            bool pluralVersion = opponentNames.Length != 1;
            string opponentTypeName = isLegacyMode
                ? GetTypeNameLegacy(mainPlayerOpponentType, pluralVersion) : GetTypeName(mainPlayerOpponentType, pluralVersion);

            // With opponents A, B and C the text becomes "3" and the plural label; with only A it
            // becomes A followed by the singular label in parentheses.
            switch (opponentNames.Length)
            {
                case 0:
                    chartName.Append($"{MasterTranslations.AllInChartName} ");
                    chartName.Append($"{opponentTypeName}");
                    break;
                case 1:
                    chartName.Append($"{opponentNames[0]}");
                    chartName.Append($" ({opponentTypeName})");
                    break;
                default:
                    chartName.Append($"{opponentNames.Length} ");
                    chartName.Append($"{opponentTypeName}");
                    break;
            }

            // The opponent type is left out because it was already described above; filters of
            // type None or with nothing selected add nothing.
            MultiplePlayersFilter[] additionalPlayerFilters = filter.MultiplePlayersFilters
                .Where(f => f.PlayerType != PlayerFilterType.None && f.PlayerType != mainPlayerOpponentType && f.Selected.Any()).ToArray();
            if (additionalPlayerFilters.Any())
            {
                chartName.Append($" {MasterTranslations.With} ");
                // Each remaining group is described by GeneratePlayersString, and the parts are
                // joined with the localized and-word. For example, one fielder filter and one
                // baserunner filter give two parts.
                chartName.Append(string.Join(" " + MasterTranslations.And + " ",
                    additionalPlayerFilters.Select(playersFilter =>
                        GeneratePlayersString(playersFilter.Selected.Select(id => id.Name).ToArray(), playersFilter.PlayerType,
                            isLegacyMode))));
            }
        }
        else
        {
            // For a type with no label mapping the parentheses stay empty, because both type-name
            // helpers return an empty string.
            string playerTypeName = isLegacyMode ? GetTypeNameLegacy(mainPlayerType, false) : GetTypeName(mainPlayerType, false);
            chartName.Append($" ({playerTypeName})");

            // Only None is excluded here, because there is no opponent group to avoid repeating.
            MultiplePlayersFilter[] additionalPlayerFilters = filter.MultiplePlayersFilters
                .Where(f => f.PlayerType != PlayerFilterType.None && f.Selected.Any()).ToArray();
            if (additionalPlayerFilters.Any())
            {
                chartName.Append($" {MasterTranslations.With} ");
                chartName.Append(string.Join(" " + MasterTranslations.And + " ",
                    additionalPlayerFilters.Select(playersFilter =>
                        GeneratePlayersString(playersFilter.Selected.Select(id => id.Name).ToArray(), playersFilter.PlayerType,
                            isLegacyMode))));
            }
        }

        return chartName.ToString();
    }

    /// <summary>
    /// Callers pass only filters with at least one selection. A single name is shown with its
    /// singular label, and two or more names become the count with the plural label.
    /// </summary>
    private static string GeneratePlayersString(string[] names, PlayerFilterType playerType, bool isLegacyMode)
    {
        string typeName;
        if (names.Length == 1)
        {
            typeName = isLegacyMode ? GetTypeNameLegacy(playerType, plural: false) : GetTypeName(playerType, plural: false);
            return names.First() + " (" + typeName + ")";
        }
        
        typeName = isLegacyMode ? GetTypeNameLegacy(playerType, plural: true) : GetTypeName(playerType, plural: true);
        return $"{names.Length} {typeName}";

    }

    /// <summary>
    /// Current-style labels; every type not listed, including None, maps to an empty string.
    /// </summary>
    private static string GetTypeName(PlayerFilterType type, bool plural)
        => type switch
        {
            PlayerFilterType.Baserunner => plural ? MasterTranslations.Baserunners : MasterTranslations.BaseRunner,
            PlayerFilterType.Hitter => plural ? MasterTranslations.Hitters : MasterTranslations.Hitter,
            PlayerFilterType.Pitcher => plural ? MasterTranslations.PitchersNoParentheses : MasterTranslations.Pitcher,
            PlayerFilterType.Fielder => plural ? MasterTranslations.Fielders : MasterTranslations.Fielder,
            PlayerFilterType.Catcher => plural ? MasterTranslations.Catchers : MasterTranslations.Catcher,
            _ => string.Empty
        };

    /// <summary>
    /// Same type-to-label mapping as GetTypeName but read from the legacy resource keys, so names
    /// built in legacy mode can differ in wording from current ones.
    /// </summary>
    private static string GetTypeNameLegacy(PlayerFilterType type, bool plural)
        => type switch
        {
            PlayerFilterType.Baserunner => plural ? MasterTranslations.BaseRunnersNonCap : MasterTranslations.BaserunnerNonCap,
            PlayerFilterType.Hitter => plural ? MasterTranslations.HittersLegacy : MasterTranslations.HitterNonCap,
            PlayerFilterType.Pitcher => plural ? MasterTranslations.PitchersNonCap : MasterTranslations.PitcherNonCap,
            PlayerFilterType.Fielder => plural ? MasterTranslations.FieldersNonCap : MasterTranslations.FielderNonCap,
            PlayerFilterType.Catcher => plural ? MasterTranslations.CatchersNonCap : MasterTranslations.CatcherNonCap,
            _ => string.Empty
        };

    /// <summary>
    /// Any type other than the three handled here has no opponent and maps to None.
    /// </summary>
    private static PlayerFilterType GetOpponent(PlayerFilterType playerType)
        => playerType switch
        {
            PlayerFilterType.Hitter => PlayerFilterType.Pitcher,
            PlayerFilterType.Pitcher => PlayerFilterType.Hitter,
            PlayerFilterType.Catcher => PlayerFilterType.Hitter,
            _ => PlayerFilterType.None
        };

    /// <summary>
    /// For a hitter, names from all pitcher filters are merged into one array. For any other main
    /// type the hitter filters are merged instead; GenerateChartNameFromPlayer reaches this only
    /// for hitters, pitchers and catchers.
    /// </summary>
    private static string[] GetOpponentNames(DataFilter filter)
        => filter.MainPlayerFilter.PlayerType == PlayerFilterType.Hitter ?
            filter.MultiplePlayersFilters
                .Where(multiplePlayersFilter => multiplePlayersFilter.PlayerType == PlayerFilterType.Pitcher)
                .SelectMany(multiplePlayersFilter => multiplePlayersFilter.Selected).Select(id => id.Name).ToArray() :
            filter.MultiplePlayersFilters.Where(multiplePlayersFilter => multiplePlayersFilter.PlayerType == PlayerFilterType.Hitter)
                .SelectMany(multiplePlayersFilter => multiplePlayersFilter.Selected).Select(id => id.Name).ToArray();

    /// <inheritdoc />
    public string GetFilterSummary(DataFilter filter)
    {
        if (filter == null)
        {
            throw new ArgumentNullException(nameof(filter));
        }

        return "Lorem ipsum ...";
    }

    /// <inheritdoc />
    public string GetDuplicateChartName(string nameToDuplicate, string[] otherChartNames)
    {
        // int.MinValue marks that no numbered copy has been found yet.
        int currentMax = int.MinValue;
        bool isCopyPresent = false;

        string prefix = nameToDuplicate + MasterTranslations.HyphensWithSpaceBothSign + MasterTranslations.Copy;
        // The prefix is escaped so regex characters in the chart name match literally, and the
        // group captures the number inside a trailing " (n)".
        string pattern = Regex.Escape(prefix) + @" \((\d+)\)$";
        foreach (string name in otherChartNames)
        {
            // An exact match of the unnumbered copy name counts as an existing first copy; the
            // comparison is ordinal.
            if (!isCopyPresent && string.Equals(name, prefix))
            {
                isCopyPresent = true;
            }
            // The 500 ms timeout makes a slow match throw RegexMatchTimeoutException instead of
            // running on.
            Match match = Regex.Match(name, pattern, RegexOptions.None, TimeSpan.FromMilliseconds(500));

            // Digit runs too large for int fail TryParse and are ignored.
            if (match.Success && int.TryParse(match.Groups[1].Value, out int value))
            {
                if (value > currentMax)
                {
                    currentMax = value;
                }
            }
        }

        // If the others hold only the plain copy name, the next copy gets 2. If they hold copies
        // numbered 2 and 5, the result uses 6. If neither kind is present, null is passed as the
        // number.
        if (currentMax == int.MinValue)
        {
            if (isCopyPresent)
            {
                currentMax = 2;
            }
            else
            {
                return _localization.GetDuplicateName(nameToDuplicate, null);
            }
        }
        else
        {
            currentMax++;
        }

        return _localization.GetDuplicateName(nameToDuplicate, currentMax);
    }

    /// <inheritdoc />
    public string GetNewTabName()
        =>
        $"{DateTime.Today.Year}{MasterTranslations.HyphensWithSpaceBothSign}({MultiGameTranslations.NewTabName})";

    /// <inheritdoc />
    public string GetNewChartName()
        =>
        $"{DateTime.Today.Year}{MasterTranslations.HyphensWithSpaceBothSign}({MultiGameTranslations.NewChartName})";

    /// <inheritdoc />
    public string GetDefaultTabName(DataFilter filter, string mainPlayerName)
    {
        // A null filter returns empty here because CanNameFromMainPlayerFilter checks for it, so
        // the filter is non-null in the lines below.
        if (!CanNameFromMainPlayerFilter(filter, mainPlayerName))
        {
            return string.Empty;
        }

        // With a player id, the first selected season id (or, if no season is selected, the player
        // type name) is joined to the player name by the localized separator. Without a player id,
        // where league, season and team are set, the result is just the player name.
        if (!filter.MainPlayerFilter.PlayerId.IsEmpty)
        {
            return filter.PlayerSeasonsFilter.Selected.FirstOrDefault() != null
                ? $"{filter.PlayerSeasonsFilter.Selected.First().Season.Iid}{MasterTranslations.HyphensWithSpaceBothSign}{mainPlayerName}"
                : $"{filter.MainPlayerFilter.PlayerType.GetName()}{MasterTranslations.HyphensWithSpaceBothSign}{mainPlayerName}";
        }

        return mainPlayerName ?? "";
    }
}
