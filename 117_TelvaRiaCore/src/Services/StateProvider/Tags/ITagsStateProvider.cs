/*
 * Gathers the state messages for tag actions. Add and edit carry a TagPlaceholder, and clone and
 * remove carry a report row. Builder additions carry one filter or several tags. Reset and the
 * operator change carry no payload, and a separate message carries customer tags newly added to
 * the tree.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using Pelberia.Common;

namespace TelvaRia.Core.Services.StateProvider.Tags;

public interface ITagsStateProvider
{
    IStateMessage<TagPlaceholder> AddTag { get; }
    IStateMessage<TagPlaceholder> EditTag { get; }
    IStateMessage<IReportRow> CloneTag { get; }
    IStateMessage<IReportRow> RemoveTag { get; }
    IStateMessage ResetAllTags { get; }
    IStateMessage<IFilter> AddTagsToBuilder { get; }
    IStateMessage<AddMultipleTagsArgs> AddMultipleTagsToBuilder { get; }
    IStateMessage ExpressionsLogicalOperatorChanged { get; }
    IStateMessage<IReadOnlyCollection<ICustomerTagViewModel>> NewCustomerTagsAddedToTree { get; }
}
