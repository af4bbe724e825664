/*
 * Builds the modal that lists the current filter's customer tags and then works out game figures
 * for each tag. The constructor gets a tag selection view model for the concrete screen type and
 * ties its disposal to this one. OnNavigatedTo first loads that selection for the current
 * composite filter, then fetches the possession events of the selected tags. It splits them into
 * all events and filtered events and runs a calculation visitor built from both over each sub tag.
 */
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Tags;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

/// <summary>
/// The customer tags of the current filter with, for each tag, its points per possession and the
/// number of games it falls in (among the filtered possessions and over the season).
/// </summary>
public abstract class TagsByGamesViewModelBase : ModalViewModelBase<bool>, INavigationTargetAsync
{
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private readonly IPossessionEventsProviderFactory _possessionEventsProviderFactory;
    private readonly ICustomerTagVisitorFactory _customerTagVisitorFactory;

    /// <summary>
    /// The header goes to ModalViewModelBase; tagsViewModelFactory is only used here, so it is not
    /// kept as a field.
    /// </summary>
    protected TagsByGamesViewModelBase(
        string header,
        ITagsViewModelFactory tagsViewModelFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IPossessionEventsProviderFactory possessionEventsProviderFactory,
        ITagsStateProvider tagsStateProvider,
        ICustomerTagVisitorFactory customerTagVisitorFactory,
        IMessageBoxService messageBoxService)
        : base(header)
    {
        _tagReportsStateProvider = tagReportsStateProvider;
        _possessionEventsProviderFactory = possessionEventsProviderFactory;
        _customerTagVisitorFactory = customerTagVisitorFactory;

        // GetType() gives the runtime type of the derived screen, not TagsByGamesViewModelBase, so
        // the factory is asked with the concrete class.
        CustomerTags = tagsViewModelFactory.GetCustomerTagsSelectionViewModel(GetType());
        // The selection is disposed together with this view model, which owns it.
        CustomerTags.DisposeWith(this);
    }

    public ICustomerTagsSelectionViewModel CustomerTags { get; }

    public async Task OnNavigatedTo()
    {
        // This must come before the fetch below, because the sub tags read there are the ones this
        // call loads for the current filter.
        await CustomerTags.OnNavigatedTo(_tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault(), ViewMode.None);

        // The using block disposes the busy handle on every exit, including an exception thrown by
        // the fetch or by a visitor.
        using (MakeBusy("Counting games..."))
        {
            // The provider reads the events of the tags' possessions once it has fetched them.
            var possessionEventsProvider = _possessionEventsProviderFactory.GetPossessionEventsProvider();
            // Placeholder tags are skipped, and Distinct removes possessions shared by several
            // tags, so each is requested once; tags with possessions {1,2} and {2,3} give [1,2,3].
            await possessionEventsProvider.FetchEvents(CustomerTags.SubTags.Where(tag => !tag.IsPlaceholder)
                .SelectMany(tag => tag.Model.Possessions).Distinct().ToArray());
            // All sub tags are passed here, placeholders included, and the result is split into
            // the full event set and the filtered one.
            var (allEvents, filteredEvents) = await possessionEventsProvider.GetEvents(CustomerTags.SubTags);

            // Only the Iid of each filtered event's id is kept, in a HashSet, so the visitor can
            // test membership quickly; the full event set goes in unchanged.
            var visitor = _customerTagVisitorFactory.CreateTagsGamesCalculationVisitor(
                allEvents, filteredEvents.Select(e => e.Id.Iid).ToHashSet());
            foreach (var tag in CustomerTags.SubTags)
            {
                // Every sub tag is visited, placeholders included, with the same visitor instance.
                visitor.Visit(tag);
            }
        }
    }
}
