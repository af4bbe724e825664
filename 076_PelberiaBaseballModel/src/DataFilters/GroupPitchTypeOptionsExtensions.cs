using JetBrains.Annotations;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Provides extension methods for working with <see cref="FilterPitchTypeOptions"/> groups and their mapping to individual <see cref="PitchType"/> values.
/// </summary>
public static class GroupPitchTypeOptionsExtensions
{
    /// <summary>
    /// This switches the sort order of individual pitch types through GetTypeSortIndex. Change it
    /// before sorting.
    /// </summary>
    public static bool IsBaseball { get; set; }

    private static readonly Dictionary<FilterPitchTypeOptions, PitchType[]> Mappings = [];
    private static readonly Dictionary<PitchType, FilterPitchTypeOptions> RMappings = [];

    static GroupPitchTypeOptionsExtensions()
    {
        // Every PitchType value, None and Undefined included.
        Mappings[FilterPitchTypeOptions.All] = EnumHelper.GetValues<PitchType>().ToArray();
        Mappings[FilterPitchTypeOptions.AllExcludingUnknown] = Mappings[FilterPitchTypeOptions.All].Where(p => p != PitchType.None && p != PitchType.Unknown).ToArray();
        Mappings[FilterPitchTypeOptions.AllFastballs] = [PitchType.Fastball1Seam, PitchType.Sinker, PitchType.Cutter,
            PitchType.Fastball2Seam, PitchType.Fastball4Seam, PitchType.Splitter];
        Mappings[FilterPitchTypeOptions.AllBreakingBalls] = [PitchType.Cutter, PitchType.Curveball, PitchType.Knuckleball, PitchType.FastSlider, PitchType.Screwball, PitchType.Sweeper, PitchType.Slider];
        Mappings[FilterPitchTypeOptions.AllOffSpeed] = [PitchType.Changeup, PitchType.Splitter, PitchType.Eephus, PitchType.Forkball, PitchType.Pitchout1];

        // All is skipped, so the reverse map points each type at a narrower group. A type listed
        // in several groups maps to the last one added: AllFastballs, then AllBreakingBalls, then
        // AllOffSpeed all overwrite the entry AllExcludingUnknown set.
        foreach (FilterPitchTypeOptions key in Mappings.Keys.Where(k => k != FilterPitchTypeOptions.All))
        {
            foreach (PitchType pitchType in Mappings[key])
            {
                RMappings[pitchType] = key;
            }
        }
    }

    /// <summary>
    /// Determines whether the specified <see cref="FilterPitchTypeOptions"/> value represents a group composed of multiple pitch types.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <returns>
    /// <see langword="true"/> if the value is a grouped option containing multiple pitch types; otherwise, <see langword="false"/>.
    /// </returns>
    public static bool HasMultiplePitchTypeValues(this FilterPitchTypeOptions value)
    => Mappings.ContainsKey(value);

    /// <summary>
    /// Converts a <see cref="FilterPitchTypeOptions"/> value to its corresponding <see cref="PitchType"/>.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The corresponding <see cref="PitchType"/>.</returns>
    public static PitchType ToPitchType(this FilterPitchTypeOptions value)
    => (PitchType)value;

    /// <summary>
    /// Converts a <see cref="FilterPitchTypeOptions"/> value to an array of all <see cref="PitchType"/> values included in that group.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>
    /// An array of <see cref="PitchType"/> contained in the specified group, or <see langword="null"/> if not found.
    /// </returns>
    [CanBeNull]
    public static PitchType[] ToPitchTypes(this FilterPitchTypeOptions value)
    => Mappings.TryGetValue(value, out PitchType[] pitchTypes) ? pitchTypes : null;

    /// <summary>
    /// Determines whether the specified <see cref="FilterPitchTypeOptions"/> group contains the given <see cref="PitchType"/>.
    /// </summary>
    /// <param name="value">The group to check.</param>
    /// <param name="type">The pitch type to search for.</param>
    /// <returns>
    /// <see langword="true"/> if the group contains the specified pitch type; otherwise, <see langword="false"/>.
    /// </returns>
    public static bool ContainsPitchType(this FilterPitchTypeOptions value, PitchType type)
    => value.HasMultiplePitchTypeValues() ? value.ToPitchTypes().Contains(type) : value.ToPitchType() == type;

    /// <summary>
    /// Converts a <see cref="PitchType"/> to its corresponding group or self-group <see cref="FilterPitchTypeOptions"/> values.
    /// </summary>
    /// <param name="value">The pitch type to convert.</param>
    /// <returns>
    /// An enumerable sequence containing the mapped <see cref="FilterPitchTypeOptions"/> values.
    /// </returns>
    public static IEnumerable<FilterPitchTypeOptions> ToGroupPitchTypeOptions(this PitchType value)
    {
        // The option matching the type itself always comes first. At most one group follows, taken
        // from the reverse map, and All is never produced.
        yield return (FilterPitchTypeOptions)value;
        if (RMappings.TryGetValue(value, out FilterPitchTypeOptions groupValue))
            yield return groupValue;
    }

    /// <summary>
    /// Gets the sort index for a FilterPitchTypeOptions value. Lower values sort first.
    /// Order: All -> Fastballs -> Breaking Balls -> Offspeed -> All excluding unknown -> individual pitch types
    /// </summary>
    /// <param name="value">The pitch type option to get the sort index for.</param>
    /// <returns>An integer representing the sort order, where lower values appear first.</returns>
    public static int GetSortIndex(this FilterPitchTypeOptions value)
    => value.HasMultiplePitchTypeValues() switch
    {
        true => value switch
        {
            FilterPitchTypeOptions.All => 0,
            FilterPitchTypeOptions.AllFastballs => 1,
            FilterPitchTypeOptions.AllBreakingBalls => 2,
            FilterPitchTypeOptions.AllOffSpeed => 3,
            FilterPitchTypeOptions.AllExcludingUnknown => 4,
            _ => 1000 + value.ToPitchType().GetTypeSortIndex(IsBaseball),
        },
        _ => 1000 + value.ToPitchType().GetTypeSortIndex(IsBaseball),
    };
}
