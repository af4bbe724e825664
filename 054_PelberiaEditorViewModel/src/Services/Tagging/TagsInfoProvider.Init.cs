/*
 * Loads the tag hierarchies from the repository and rebuilds the provider's lookup data from them:
 * id sets by hierarchy kind, the flattened play-type hierarchy, and each tag's sub-tag ids. Work
 * is bracketed by _initEvent, which is reset on entry and set again in finally.
 */
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Extensions;
using Serilog;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public partial class TagsInfoProvider
{
    /// <summary>
    /// Matched by exact, case-sensitive name equality.
    /// </summary>
    private const string PointsHierarchyName = "Points";
    private const string PeriodsHierarchyName = "Periods";

    /// <summary>
    /// Start empty, so a read before Init runs finds no ids rather than null.
    /// </summary>
    private HashSet<string> _pointsHierarchyIds = new HashSet<string>();
    private HashSet<string> _periodsHierarchyIds = new HashSet<string>();

    /// <summary>
    /// Reads the current hierarchies and sorts their ids by kind; a tag that has sub-tags is
    /// mapped to all of them, so it is skipped when one of them is on the same event. Readers are
    /// released even when loading fails, and then see no hierarchies.
    /// </summary>
    private void Init()
    {
        // Reset before reading, so anything that waits on the event waits for this load.
        _initEvent.Reset();
        try
        {
            // A null result becomes an empty array; ToArray makes the many queries below enumerate
            // the source only once.
            var hierarchies = _tagHierarchyRepository.Get()?.ToArray() ?? [];
            _hierarchies = hierarchies;
            _teamHierarchyIds = hierarchies.GetTeamHierarchies().Select(h => h.Id).ToHashSet();
            _playerHierarchyIds = hierarchies.GetPlayerHierarchies().Select(h => h.Id).ToHashSet();
            _possessionsHierarchyIds = hierarchies.GetPossessionHierarchies().Select(h => h.Id).ToHashSet();
            _playTypesHierarchyIds = hierarchies.GetPlayTypesHierarchies().Select(h => h.Id).ToHashSet();
            _playCallsHierarchyIds = hierarchies.GetPlayCallsHierarchies().Select(h => h.Id).ToHashSet();
            _outcomesHierarchyIds = hierarchies.GetOutcomesHierarchies().Select(h => h.Id).ToHashSet();
            _pointsHierarchyIds = hierarchies.Where(h => h.Name == PointsHierarchyName).Select(h => h.Id).ToHashSet();
            _periodsHierarchyIds = hierarchies.Where(h => h.Name == PeriodsHierarchyName).Select(h => h.Id).ToHashSet();
            // A single array holding both the team and the player hierarchy ids.
            _teamPlayerHierarchyIds = _teamHierarchyIds.Union(_playerHierarchyIds).ToArray();
            _playTypeFlattenHierarchy = hierarchies.GetPlayTypesHierarchies().Flatten().ToArray();
            // Only tags with an id and at least one sub-tag get an entry. When an id occurs more
            // than once, the first occurrence's sub-tags are used, and null sub-tag ids are
            // dropped.
            _tagCategories = hierarchies.Flatten()
                .Where(t => t.Id != null && t.Tags?.Any() == true)
                .GroupBy(t => t.Id)
                .ToDictionary(g => g.Key, g => g.First().Tags.Flatten().Select(c => c.Id).Where(id => id != null).ToArray());
        }
        catch (Exception e)
        {
            Log.Warning(e, "Loading the tag hierarchies failed");
            // Fallback values, so readers get empty collections instead of null.
            _hierarchies = [];
            _teamPlayerHierarchyIds = [];
            _playTypeFlattenHierarchy = [];
            _tagCategories = new Dictionary<string, string[]>();
        }
        finally
        {
            _initEvent.Set();
        }
    }
}
