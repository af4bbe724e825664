using TelvaRia.Data.DataSources;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services;

/// <summary>
/// The play type tree of the play catalogue as the play type filters show it: one group per level
/// below a play type, each entry named by the last level of its path and standing for every play
/// type of that name on the level, keyed by its parent.
/// </summary>
public class PlayTypeValuesDataProvider : IPlayTypeValuesDataProvider
{
    public IReadOnlyCollection<IReadOnlyCollection<DisplayFiltrationPlayType>> GetPlayTypesGroups(FiltrationPlayType playType)
    {
        var groups = new List<IReadOnlyCollection<DisplayFiltrationPlayType>>();
        var parents = new HashSet<string> { playType.ToString() };

        while (true)
        {
            var children = PlayDescriptors.Dict.Values
                .Where(d => parents.Contains(d.ParentName) && Enum.IsDefined(typeof(FiltrationPlayType), d.Name))
                .OrderBy(d => d.Id)
                .ToList();

            if (children.Count == 0)
            {
                return groups;
            }

            groups.Add(children
                .GroupBy(GetLabel)
                .Select(g => new DisplayFiltrationPlayType(g.Key,
                    g.GroupBy(d => d.ParentName).ToDictionary(p => Parse(p.Key), p => Parse(p.First().Name)),
                    g.Select(d => Parse(d.Name)).ToArray()))
                .ToArray());

            parents = children.Select(d => d.Name).ToHashSet();
        }
    }

    /// <summary>The play types at the top of the tree (Cut, Hand Off, ISO ...), without the possession sets.</summary>
    public static IEnumerable<FiltrationPlayType> GetMainPlayTypes() =>
        PlayDescriptors.Dict.Values
            .Where(d => d.ParentName == "None" && Enum.IsDefined(typeof(FiltrationPlayType), d.Name))
            .Select(d => Parse(d.Name))
            .Where(p => p is not (FiltrationPlayType.None or FiltrationPlayType.Possession or FiltrationPlayType.NonPossession));

    private static string GetLabel(PlayDescriptor descriptor)
    {
        var path = descriptor.DisplayPath;
        var separator = path.LastIndexOf(" > ", StringComparison.Ordinal);
        return separator < 0 ? path : path[(separator + 3)..];
    }

    private static FiltrationPlayType Parse(string name) => Enum.Parse<FiltrationPlayType>(name);
}
