/*
 * Hands out the visitors used to walk customer tag view models. Two of them need nothing and are
 * created fresh on each call. The games-calculation visitor is given the shared filtering service
 * together with the caller's event list and filtering ID set.
 */
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.Games;
using System.Collections.Generic;

namespace TelvaRia.Core.Services.Tags;

public class CustomerTagViewModelVisitorFactory : ICustomerTagVisitorFactory
{
    private readonly ICustomerTagFilteringService _customerTagFilteringService;

    public CustomerTagViewModelVisitorFactory(ICustomerTagFilteringService customerTagFilteringService)
    {
        _customerTagFilteringService = customerTagFilteringService;
    }

    public ICustomerTagViewModelVisitor CreateSubTagsCalculationVisitor()
    {
        return new SubTagsCalculationVisitor();
    }

    public ICustomerTagViewModelVisitor CreateParentTagCalculationVisitor()
    {
        return new PrimaryTagsCalculationVisitor();
    }

    /// <summary>
    /// Each call builds a new visitor bound to these arguments, so a caller that needs different
    /// events or filters asks for another one.
    /// </summary>
    public ITagsGamesCalculationVisitor CreateTagsGamesCalculationVisitor(
        IReadOnlyCollection<PossessionEvent> allEvents, HashSet<uint> filteringEventsIds)
    {
        return new TagsGamesCalculationVisitor(
            _customerTagFilteringService, 
            allEvents, 
            filteringEventsIds);
    }
}
