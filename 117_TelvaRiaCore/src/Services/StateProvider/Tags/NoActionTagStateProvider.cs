/*
 * Implements the tags state provider as a no-op, returning the empty state message from
 * StateMessageHelper for every member; it takes no bus and holds no state.
 */
using System.Collections.Generic;
using TelvaRia.Core.Utilities;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.Core.Services.StateProvider.Tags;

public class NoActionTagStateProvider : ITagsStateProvider
{
    /// <summary>
    /// Each member is expression-bodied, so StateMessageHelper.Empty is called again on every
    /// property read rather than once at construction; whether those calls return the same object
    /// is up to the helper.
    /// </summary>
    public Pelberia.Common.IStateMessage<TagPlaceholder> AddTag => StateMessageHelper.Empty<TagPlaceholder>();

    public Pelberia.Common.IStateMessage<TagPlaceholder> EditTag => StateMessageHelper.Empty<TagPlaceholder>();

    public Pelberia.Common.IStateMessage<IReportRow> CloneTag => StateMessageHelper.Empty<IReportRow>();

    public Pelberia.Common.IStateMessage<IReportRow> RemoveTag => StateMessageHelper.Empty<IReportRow>();

    public Pelberia.Common.IStateMessage ResetAllTags => StateMessageHelper.Empty();

    public Pelberia.Common.IStateMessage<Model.DataFilters.IFilter> AddTagsToBuilder =>
        StateMessageHelper.Empty<Model.DataFilters.IFilter>();

    public Pelberia.Common.IStateMessage<AddMultipleTagsArgs> AddMultipleTagsToBuilder =>
        StateMessageHelper.Empty<AddMultipleTagsArgs>();

    public Pelberia.Common.IStateMessage ExpressionsLogicalOperatorChanged => StateMessageHelper.Empty();

    public Pelberia.Common.IStateMessage<IReadOnlyCollection<ICustomerTagViewModel>> NewCustomerTagsAddedToTree =>
        StateMessageHelper.Empty<IReadOnlyCollection<ICustomerTagViewModel>>();
}
