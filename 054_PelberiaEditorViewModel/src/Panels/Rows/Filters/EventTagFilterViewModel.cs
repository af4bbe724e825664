/*
 * Builds filter options for clip rows from their event tags or clip flags, and tests each row
 * against the options chosen. The tag filter gathers distinct tags from every clip in the source
 * and drops those whose hierarchy definition forbids user selection. It then orders the rest by
 * hierarchy order, and team tags are also shifted by the away and home teams. Hierarchy ids are
 * read from a repository, passed in or resolved at call time, and kept once read; with no
 * repository the filter lists every distinct tag in the order first seen. Subclasses narrow which
 * tag groups appear or which values a row yields, and the flags filter offers five fixed clip
 * flags instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters
{
    public partial class EventTagFilterViewModel : EnumerablePropertyFilterViewModel<EventTag>
    {
        /// <summary>
        /// May be null; GetTagHierarchyRepository then asks DependencyResolver on every call.
        /// </summary>
        private readonly ITagHierarchyRepository _tagHierarchyRepository;
        /// <summary>
        /// Set only after a repository was found and every hierarchy array was filled, so
        /// EnsureHierarchyMetadata keeps retrying until then.
        /// </summary>
        private bool _hierarchyMetadataInitialized;

        public TeamRef HomeTeam { get; set; }
        public TeamRef AwayTeam { get; set; }
        /// <summary>
        /// Optional; when set, only tags it accepts for their clip count, both for the option list
        /// and for matching a row.
        /// </summary>
        public Func<EventTag, CustomerClipRowBaseViewModel, bool> TagsSelector { get; set; }

        protected string[] TeamHierarchyIds { get; private set; } = Array.Empty<string>();
        protected string[] PlayerHierarchyIds { get; private set; } = Array.Empty<string>();
        protected string[] PlayTypeHierarchyIds { get; private set; } = Array.Empty<string>();
        protected string[] PlayCallHierarchyIds { get; private set; } = Array.Empty<string>();
        protected TagDefinition[] FlattenPlayTypeHierarchy { get; private set; } = Array.Empty<TagDefinition>();

        public EventTagFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider)
        {
            _tagHierarchyRepository = tagHierarchyRepository;
            _hierarchyMetadataInitialized = false;
            // GetDistinctRawValues calls EnsureHierarchyMetadata again, so a repository that is
            // only resolvable later is still picked up.
            EnsureHierarchyMetadata();
            UpdateValues();
        }

        protected override IEnumerable GetDistinctValues()
        {
            int order = 0;
            // The captured counter rises as the sequence is enumerated, so the first tag gets
            // Order 0, the second 1, and so on, keeping the order of GetDistinctRawValues.
            return GetDistinctRawValues().Select(t => new CollectionFilterValue(t.Text) { Order = order++ });
        }
            
        /// <summary>
        /// By default only tags outside the team and player hierarchies are listed.
        /// </summary>
        protected virtual bool IncludePlayerTags => false;
        protected virtual bool IncludeTeamTags => false;
        protected virtual bool IncludeNonPlayerAndTeamTags => true;
        
        protected List<EventTag> GetDistinctRawValues()
        {
            EnsureHierarchyMetadata();
            var repository = GetTagHierarchyRepository();
            // Without a repository there is no hierarchy ordering and no selectability check; tags
            // come back in the order first met across the clips.
            if (repository == null)
            {
                return GetAllDistinctTags();
            }

            var hierarchies = repository.Get().ToList();
            var definitions = hierarchies.Flatten().ToArray();
            var allDistinctTags = GetAllDistinctTags();
            // Team and player tags are split off before unselectable definitions are removed, so
            // that removal only affects the third group.
            var teamTags = allDistinctTags.InHierarchy(TeamHierarchyIds).ToArray();
            var playerTags = allDistinctTags.InHierarchy(PlayerHierarchyIds).ToArray();

            // Holds the ids of definitions with CanUserSelect false; each tag is matched against
            // them by its NodeId.
            var unselectableTagDefinitionIds = new HashSet<string>(
                definitions
                    .Where(td => !td.CanUserSelect)
                    .Select(t => t.Id));

            allDistinctTags = allDistinctTags
                .Where(t => !unselectableTagDefinitionIds.Contains(t.NodeId))
                .ToList();

            var results = new List<(int order, EventTag tag)>();
            if (IncludeTeamTags)
            {
                // A team tag's key is its hierarchy order plus its relative team order, e.g. 10 +
                // 1 gives 11.
                results.AddRange(teamTags
                    .Select(t => (order: hierarchies.GetFilterTagOrder(t) + t.GetRelativeTeamOrder(AwayTeam, HomeTeam), tag: t)));
            }
            if (IncludePlayerTags)
            {
                results.AddRange(playerTags
                    .Select(t => (order: hierarchies.GetFilterTagOrder(t), tag: t)));
            }
            if (IncludeNonPlayerAndTeamTags)
            {
                // Except also drops repeated elements under EventTag's default equality, not the
                // text comparer used earlier.
                results.AddRange(allDistinctTags
                    .Except(playerTags)
                    .Except(teamTags)
                    .Select(t => (order: hierarchies.GetFilterTagOrder(t), tag: t)));
            }

            // OrderBy is stable, so tags with equal keys keep their insertion order: team, then
            // player, then the rest.
            return results
                .OrderBy(i => i.order)
                .Select(i => i.tag)
                .ToList();
        }

        private List<EventTag> GetAllDistinctTags()
        {
            // Items that are not clip rows are skipped; Distinct keeps the first tag met for each
            // key of EventTagTextComparer.
            return Source.OfType<CustomerClipRowBaseViewModel>()
                .SelectMany(GetTagsFromClip)
                .Distinct(EventTagTextComparer.Instance)
                .ToList();
        }

        protected virtual IEnumerable<EventTag> GetTagsFromClip(CustomerClipRowBaseViewModel clip)
        {
            // A null clip or null Tags gives no tags rather than an exception.
            var tags = clip?.Tags ?? Enumerable.Empty<EventTag>();
            if (TagsSelector != null)
            {
                // The selector is applied lazily, when the caller enumerates the tags.
                tags = tags.Where(t => TagsSelector(t, clip));
            }

            return tags;
        }

        /// <summary>
        /// Reads the team, player, play type and play call hierarchies once a repository is at
        /// hand; without one it stays unread and is tried again on the next call.
        /// </summary>
        protected void EnsureHierarchyMetadata()
        {
            if (_hierarchyMetadataInitialized)
            {
                return;
            }

            var repository = GetTagHierarchyRepository();
            if (repository == null)
            {
                return;
            }

            // On success every array below is replaced in one pass and the flag is set last, so a
            // throw here leaves the flag false.
            var hierarchies = repository.Get().ToList();
            var playTypeHierarchies = hierarchies.GetPlayTypesHierarchies().ToArray();
            TeamHierarchyIds = hierarchies.GetTeamHierarchies().Select(h => h.Id).ToArray();
            PlayerHierarchyIds = hierarchies.GetPlayerHierarchies().Select(h => h.Id).ToArray();
            PlayTypeHierarchyIds = playTypeHierarchies.Select(h => h.Id).ToArray();
            PlayCallHierarchyIds = hierarchies.GetPlayCallsHierarchies().Select(h => h.Id).ToArray();
            // Holds every definition under the play type hierarchies, not only their roots.
            FlattenPlayTypeHierarchy = playTypeHierarchies.Flatten().ToArray();
            _hierarchyMetadataInitialized = true;
        }

        private ITagHierarchyRepository GetTagHierarchyRepository()
        {
            // An injected repository wins; otherwise one is looked up on each call.
            return _tagHierarchyRepository ?? DependencyResolver.TryGet<ITagHierarchyRepository>();
        }

        protected override object[] GetValuesForItem(object item)
        {
            var clip = item as CustomerClipRowBaseViewModel;
            // A non-clip item yields no values, so whether it passes is left to Conforms with an
            // empty set.
            var values = clip != null
                ? GetTagsFromClip(clip).Select(t => t.Text).ToArray()
                : new string[0];
            return values;
        }

        protected override bool ItemConforms(object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option)
        {
            var propertyValues = GetValuesForItem(item);
            // A filter value is met when any of the row's tag texts has the same value; Conforms
            // combines those results according to the chosen operator.
            return filterValues.Conforms(option, fv => propertyValues.Any(pv => fv.HasSameValue(pv)));
        }

        public override bool CanSelectedFilterOperator => true;
    }

    /// <summary>
    /// Offers five fixed flag options and gives each clip row the flags it has set.
    /// </summary>
    public class FlagsFilterViewModel : EnumerablePropertyFilterViewModel<EventTag>
    {
        public FlagsFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider) : base(source, propertyName, filterOptionsProvider)
        {
        }

        protected override IEnumerable GetDistinctValues()
        {
            // Order fixes the display order, apart from the enum's numeric values: HasMessages is
            // listed first though it is declared last.
            yield return new FlaggedFilterValue(FlagType.HasMessages) { Order = 0 };
            yield return new FlaggedFilterValue(FlagType.HasTextOverlay) { Order = 1 };
            yield return new FlaggedFilterValue(FlagType.HasTrimming) { Order = 2 };
            yield return new FlaggedFilterValue(FlagType.IsSlide) { Order = 3 };
            yield return new FlaggedFilterValue(FlagType.IsFlagged) { Order = 4 };
        }

        protected override object[] GetValuesForItem(object item)
        {
            var values = new List<object>();

            // Anything that is not a clip row gets an empty array.
            if (item is CustomerClipRowBaseViewModel clip)
            {
                if (clip.HasMessages)
                    values.Add(FlagType.HasMessages);
                if (clip.HasTextOverlay)
                    values.Add(FlagType.HasTextOverlay);
                if (clip.HasTrimming)
                    values.Add(FlagType.HasTrimming);
                if (clip.IsSlide)
                    values.Add(FlagType.IsSlide);
                if (clip.IsFlagged)
                    values.Add(FlagType.IsFlagged);
            }

            return values.ToArray();
        }

        protected override bool ItemConforms(object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option)
        {
            var propertyValues = GetValuesForItem(item);
            return filterValues.Conforms(option, fv => propertyValues.Any(pv => fv.HasSameValue(pv)));
        }

        public override bool CanSelectedFilterOperator => true;

        internal enum FlagType
        {
            HasTextOverlay,
            HasTrimming,
            IsSlide,
            IsFlagged,
            HasMessages
        }

        internal class FlaggedFilterValue : CollectionFilterValue
        {
            private readonly FlagType _flagType;

            /// <summary>
            /// The FlagType itself is the value given to the base, the same kind of value
            /// GetValuesForItem adds for a row.
            /// </summary>
            public FlaggedFilterValue(FlagType flagType) : base(flagType)
            {
                _flagType = flagType;
                IsAlwaysAvailable = true;
            }

            /// <summary>
            /// A FlagType outside the five named cases throws.
            /// </summary>
            public override string DisplayValue =>
                _flagType switch
                {
                    FlagType.HasMessages => "Messages",
                    FlagType.HasTextOverlay => "Overlays",
                    FlagType.HasTrimming => "In/Out Points",
                    FlagType.IsSlide => "Title Slides",
                    FlagType.IsFlagged => "Flagged Clips",
                    _ => throw new ArgumentOutOfRangeException()
                };
        }
    }

    /// <summary>
    /// Lists the same options as the base filter, but a row's values are the play calls found in
    /// its tags through PlayCallHierarchyIds.
    /// </summary>
    public class PlayCallFilterViewModel : EventTagFilterViewModel
    {
        public PlayCallFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
        {
        }

        protected override object[] GetValuesForItem(object item)
        {
            // Called here as well because rows may be tested before any repository was found; the
            // ids then stay empty.
            EnsureHierarchyMetadata();
            var clip = item as CustomerClipRowBaseViewModel;
            return clip != null
                ? GetTagsFromClip(clip).GetPlayCalls(PlayCallHierarchyIds ?? Array.Empty<string>())
                : Array.Empty<object>();
        }
    }

    /// <summary>
    /// Lists only player tags in hierarchy order; with no repository GetDistinctRawValues returns
    /// early, so every distinct tag is listed.
    /// </summary>
    public class PlayersOnlyFilterViewModel : EventTagFilterViewModel
    {
        protected override bool IncludePlayerTags => true;
        protected override bool IncludeTeamTags => false;
        protected override bool IncludeNonPlayerAndTeamTags => false;

        public PlayersOnlyFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
        {
        }
    }
}
