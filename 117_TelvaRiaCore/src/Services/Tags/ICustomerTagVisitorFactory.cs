/*
 * Creates visitors over customer tag view models: one for parent tags, one for sub tags, and a
 * games-calculation visitor built from all events plus a set of filtering event ids. That last
 * visitor takes one tag view model per Visit call.
 */
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.Services.Tags;

public interface ICustomerTagVisitorFactory
{
    ICustomerTagViewModelVisitor CreateParentTagCalculationVisitor();
    ICustomerTagViewModelVisitor CreateSubTagsCalculationVisitor();

    ITagsGamesCalculationVisitor CreateTagsGamesCalculationVisitor(
        IReadOnlyCollection<PossessionEvent> allEvents,
        HashSet<uint> filteringEventsIds);
}

public interface ITagsGamesCalculationVisitor
{
    void Visit(ICustomerTagViewModel tagViewModel);
}
