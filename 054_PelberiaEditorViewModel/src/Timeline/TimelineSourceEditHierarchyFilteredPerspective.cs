using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.Timeline;

/// <summary>
/// A perspective that hides whole hierarchies by their role. A hierarchy's role is its name, as the
/// hierarchies are told apart everywhere else ("Player", "Play Type", ...; teams by their
/// single-select group); the Pelberia hierarchies are the ones shipped not editable.
/// </summary>
internal abstract class TimelineSourceEditHierarchyFilteredPerspective : TimelineSourceEditPerspectiveBase
{
    protected readonly ITagHierarchyRepository _tagHierarchyRepository;

    /// <summary>The repository's hierarchies by id, read in <see cref="Init"/>.</summary>
    protected HierarchiesById _rootTags = new(Array.Empty<TagHierarchy>());

    /// <summary>The roles this perspective hides (<see cref="GetFilteredHierarchies(IEnumerable{TagHierarchy})"/>).</summary>
    protected string[] _filteredRoleNames = [];

    /// <summary>The first hidden hierarchy of the player role, or null.</summary>
    protected TagHierarchy? _filteredPlayerRole;

    /// <summary>The first hidden hierarchy of the team role, or null.</summary>
    protected TagHierarchy? _filteredTeamRole;

    protected TimelineSourceEditHierarchyFilteredPerspective(string title, ITagHierarchyRepository tagHierarchyRepository)
        : base(title)
    {
        _tagHierarchyRepository = tagHierarchyRepository;
    }

    public override async Task Init()
    {
        _rootTags = new HierarchiesById(_tagHierarchyRepository.Get());
        _filteredRoleNames = GetFilteredHierarchies(_rootTags.All);
        var filtered = (await GetFilteredHierarchies(_filteredRoleNames)).ToArray();
        _filteredPlayerRole = filtered.FirstOrDefault(h => h.IsPlayerRole());
        _filteredTeamRole = filtered.FirstOrDefault(h => h.IsTeamRole());
    }

    /// <summary>The roles to hide: those of the player hierarchies by default.</summary>
    protected virtual string[] GetFilteredHierarchies(IEnumerable<TagHierarchy> hierarchy)
    {
        return hierarchy.GetPlayerHierarchies().Select(h => h.Name).Distinct().ToArray();
    }

    /// <summary>The hierarchies whose role is one of <paramref name="roleNames"/>.</summary>
    protected Task<IEnumerable<TagHierarchy>> GetFilteredHierarchies(string[] roleNames)
    {
        return Task.FromResult<IEnumerable<TagHierarchy>>(_rootTags.All.Where(h => roleNames.Contains(h.Name)).ToArray());
    }

    /// <summary>The hierarchies of one role.</summary>
    protected Task<IEnumerable<TagHierarchy>> GetRoleHierarchies(string role)
    {
        return Task.FromResult<IEnumerable<TagHierarchy>>(_rootTags.All.Where(h => h.Name == role).ToArray());
    }

    /// <summary>
    /// The hierarchies the given one refers to, and theirs in turn. A hierarchy of this tree holds
    /// only its own definitions (no reference to another hierarchy), so none is found.
    /// </summary>
    protected IAsyncEnumerable<HierarchyRoleRef> GetReferencedHierarchiesRecursive(TagHierarchy hierarchy)
    {
        return AsyncEnumerable.Empty<HierarchyRoleRef>();
    }

    /// <summary>A hierarchy referred to: its id and its role.</summary>
    protected sealed record HierarchyRoleRef(string Id, string Role);

    /// <summary>The hierarchies by id; <see cref="Values"/> is read asynchronously, as the perspectives read it.</summary>
    protected sealed class HierarchiesById
    {
        private readonly Dictionary<string, TagHierarchy> _byId;

        public HierarchiesById(IEnumerable<TagHierarchy> hierarchies)
        {
            _byId = hierarchies.GroupBy(h => h.Id).ToDictionary(g => g.Key, g => g.First());
        }

        public IReadOnlyCollection<TagHierarchy> All => _byId.Values;

        public IAsyncEnumerable<TagHierarchy> Values => _byId.Values.ToAsyncEnumerable();
    }
}

/// <summary>The roles of the hierarchies the timeline perspectives tell apart.</summary>
internal static class TimelineHierarchyRoleExtensions
{
    public static bool IsPlayerRole(this TagHierarchy hierarchy) => new[] { hierarchy }.GetPlayerHierarchies().Any();

    public static bool IsTeamRole(this TagHierarchy hierarchy) => new[] { hierarchy }.GetTeamHierarchies().Any();

    /// <summary>A hierarchy shipped by Pelberia (not one the user may edit).</summary>
    public static bool IsPelberia(this TagHierarchy hierarchy) => !hierarchy.IsEditable;
}

/// <summary>The two reads of an asynchronous sequence the perspectives make.</summary>
internal static class TimelinePerspectiveAsyncEnumerableExtensions
{
    public static ValueTask<T[]> ToArray<T>(this IAsyncEnumerable<T> source) => source.ToArrayAsync();

    /// <summary>Runs the action on each item in turn, awaiting each.</summary>
    public static async Task ForEachAsync<T>(this IAsyncEnumerable<T> source, Func<T, Task> action)
    {
        await foreach (var item in source)
        {
            await action(item);
        }
    }
}
