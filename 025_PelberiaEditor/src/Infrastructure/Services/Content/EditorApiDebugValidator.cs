/*
 * Checks clips built by the new editor path against legacy clips and, when anything differs, logs
 * an error with a report and returns false. Clips are paired by event Iid, and each difference
 * becomes one line in a shared StringBuilder report. Only clips in the new array are looked up, so
 * a legacy clip with no new counterpart is not reported. Event data dictionaries are compared
 * recursively in both directions, and lists of dictionaries are paired by their "description"
 * entry.
 */
using System.Collections;
using System.Text;
using Serilog;
using Pelberia.Client.Extensions;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.Services.Content;

internal static class EditorApiDebugValidator
{
    /// <summary>
    /// These keys are skipped on both sides and at every nesting depth, including inside list
    /// entries.
    /// </summary>
    private static readonly string[] IgnoredKeys =
    [
        "videoQuality",
        "descriptionData",
        "roots",
        "posX",
        "posY",
        "clock",
        "zone",
        "pbp_IsEnabled"
    ];


    public static bool Validate(EditorClip[] clipsNew, EditorClip[] clipsLegacy)
    {
        var report = new StringBuilder();
        foreach (var clipNew in clipsNew)
        {
            // Only the first legacy clip with the same event Iid is used, so any further legacy
            // clips with that Iid are never compared.
            var clipLegacy = clipsLegacy.FirstOrDefault(c => c.CustomerClip!.Event!.Iid == clipNew.CustomerClip!.Event!.Iid);
            if (clipLegacy == null)
            {
                report.AppendLine($"Legacy clip not found: EventIID={clipNew.CustomerClip!.Event!.Iid}");
            }
            else
            {
                CompareCustomerClips(report, clipNew.CustomerClip, clipLegacy.CustomerClip!);
            }
        }
        // A single appended line is enough to fail, and an empty report means every compared value
        // matched.
        if (report.Length > 0)
        {
            Log.Error("Clips do not match {Report}", report);
            return false;
        }
        return true;
    }

    private static void CompareCustomerClips(StringBuilder report, CustomerClip clipNew, CustomerClip clipLegacy)
    {
        Compare(report, clipNew.Order, clipLegacy.Order, nameof(clipNew.Order));
        Compare(report, clipNew.Event!.Type, clipLegacy.Event!.Type, $"{nameof(clipNew.Event)}.{nameof(clipNew.Event.Type)}");
        // Only the date part is compared, so a difference in time of day is not reported; the
        // suffixes 1 and 2 tell the clip's own date apart from its game's date.
        Compare(report, clipNew.GameDate.Date, clipLegacy.GameDate.Date, $"{nameof(clipNew.GameDate)}1");
        // When Game is null on both sides the two nulls compare equal, but a null on only one side
        // is reported as a difference.
        Compare(report, clipNew.Game?.Date.Date, clipLegacy.Game?.Date.Date, $"{nameof(clipNew.GameDate)}2");
        Compare(report, clipNew.Game?.HomeTeam.FullName, clipLegacy.Game?.HomeTeam.FullName, $"{nameof(clipNew.Game.HomeTeam)}");
        Compare(report, clipNew.Game?.AwayTeam.FullName, clipLegacy.Game?.AwayTeam.FullName, $"{nameof(clipNew.Game.AwayTeam)}");
        Compare(report, clipNew.Timings.StartIn, clipLegacy.Timings.StartIn, $"{nameof(clipNew.Timings)}.{nameof(clipNew.Timings.StartIn)}");
        Compare(report, clipNew.Timings.StartOut, clipLegacy.Timings.StartOut, $"{nameof(clipNew.Timings)}.{nameof(clipNew.Timings.StartOut)}");

        CompareDictionary(report, clipNew.EventData, clipLegacy.EventData, $"{nameof(CustomerClip.EventData)}");
    }

    private static void CompareDictionary(StringBuilder report, IDictionary<string, object?> newDictionary, IDictionary<string, object?> legacyDictionary, string name)
    {
        foreach (var newEntry in newDictionary)
        {
            if (IgnoredKeys.Contains(newEntry.Key))
                continue;
            if (legacyDictionary.TryGetValue(newEntry.Key, out var legacyValue))
            {
                // The list branch is taken only when both values are lists; otherwise the new
                // value is checked for being a nested dictionary, and failing that it is compared
                // as a scalar.
                if (newEntry.Value is IList newList
                    && legacyValue is IList legacyList)
                {
                    // A count mismatch is reported, and the entries are still paired and compared
                    // afterwards.
                    Compare(report, newList.Count, legacyList.Count, name + ".Count");
                    CompareLists(report, name, newList, legacyList);
                }
                else if (newEntry.Value is IDictionary<string, object?> nestedDictionary)
                {
                    // If the legacy value is not a dictionary, the difference is reported directly.
                    if (legacyValue is IDictionary<string, object?> legacyNestedDictionary)
                        CompareDictionary(report, nestedDictionary, legacyNestedDictionary, $"{name}.{newEntry.Key}");
                    else
                        report.AppendLine($"Values differ [{name}.{newEntry.Key}] {newEntry.Value} != {legacyValue}");
                }
                else
                {
                    Compare(report, newEntry.Value, legacyValue, name + "." + newEntry.Key);
                }
            }
            else
            {
                // A key present only in the new dictionary is reported by name, without its value.
                report.AppendLine($"Dict value not found in legacy [{newEntry.Key}]");
            }
        }

        // This second pass only catches keys that exist in legacy alone, because keys present on
        // both sides were already compared in the first pass.
        foreach (var legacyKey in legacyDictionary.Select(l =>  l.Key))
        {
            if (IgnoredKeys.Contains(legacyKey))
                continue;
            if (!newDictionary.ContainsKey(legacyKey))
            {
                report.AppendLine($"Dict value not found in new [{legacyKey}]");
            }
        }
    }

    private static void CompareLists(StringBuilder report, string name, IList newList, IList legacyList)
    {
        // Every element of both lists is cast to a string-keyed dictionary as it is enumerated.
        foreach (IDictionary<string, object?> newListDictionary in newList)
        {
            // Entries are paired by equal "description" values, and an entry without one pairs
            // with the first legacy entry that also has none; every matched pair is compared again
            // from the legacy side in the second loop.
            var legacyListDictionary = legacyList.OfType<IDictionary<string, object?>>().FirstOrDefault(x => Equals(x.GetValueOrDefault("description"), newListDictionary.GetValueOrDefault("description")));
            if (legacyListDictionary != null)
                CompareDictionary(report, newListDictionary, legacyListDictionary, $"{name}.PBP");
            else
                report.AppendLine($"List value not found in legacy [{newListDictionary["description"]}]");
        }
        foreach (IDictionary<string, object?> legacyListDictionary in legacyList)
        {
            var newListDictionary = newList.OfType<IDictionary<string, object?>>().FirstOrDefault(x => Equals(x.GetValueOrDefault("description"), legacyListDictionary.GetValueOrDefault("description")));
            if (newListDictionary != null)
                CompareDictionary(report, newListDictionary, legacyListDictionary, $"{name}.PBP");
            else
                report.AppendLine($"List value not found in new [{legacyListDictionary.GetValueOrDefault("description")}");
        }
    }

    private static void Compare(StringBuilder report, object? newValue, object? legacyValue, string name)
    {
        // Comparer.Default treats two nulls as equal and orders null before any value; for
        // non-null values it relies on IComparable, so 3 against 3 gives 0 and nothing is
        // reported.
        if (Comparer.Default.Compare(newValue, legacyValue) != 0)
        {
            report.AppendLine($"Values differ [{name}] {newValue} != {legacyValue}");
        }
    }
}
