/*
 * Creates the tag-related state messages on a ReactiveUI bus once, in the constructor, and exposes
 * them as get-only properties, so every consumer of one provider instance shares the same message
 * objects. Each message comes from the GetStateMessage extension with this class as its owner type
 * and a name. The generic ones carry a payload such as a placeholder, report row, filter, argument
 * bundle or customer tag collection, while ResetAllTags and ExpressionsLogicalOperatorChanged
 * carry none.
 */
using Pelberia.Common;
using System.Collections.Generic;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.Core.Services.StateProvider.Tags;

public class MessageBusTagsStateProvider : ITagsStateProvider
{
    public MessageBusTagsStateProvider() : this(ReactiveUI.MessageBus.Current)
    {
    }

    public MessageBusTagsStateProvider(ReactiveUI.IMessageBus bus)
    {
        AddTag = bus.GetStateMessage<TagPlaceholder, MessageBusTagsStateProvider>("AddTag");
        EditTag = bus.GetStateMessage<TagPlaceholder, MessageBusTagsStateProvider>("EditTag");
        CloneTag = bus.GetStateMessage<IReportRow, MessageBusTagsStateProvider>("CloneTag");
        RemoveTag = bus.GetStateMessage<IReportRow, MessageBusTagsStateProvider>("RemoveTag");
        ResetAllTags = bus.GetStateMessage<MessageBusTagsStateProvider>("ResetAllTags");
        AddTagsToBuilder = bus.GetStateMessage<Model.DataFilters.IFilter, MessageBusTagsStateProvider>(
            "AddTagsToBuilder");
        AddMultipleTagsToBuilder = bus.GetStateMessage<AddMultipleTagsArgs, MessageBusTagsStateProvider>(
            "AddMultipleTagsToBuilder");
        // Only this message passes Rx's ImmediateScheduler, which runs work synchronously on the
        // calling thread; every other message uses whatever the extension's scheduler parameter
        // defaults to.
        ExpressionsLogicalOperatorChanged = bus.GetStateMessage<MessageBusTagsStateProvider>(
            "ExpressionsLogicalOperatorChanged", scheduler: System.Reactive.Concurrency.ImmediateScheduler.Instance);
        NewCustomerTagsAddedToTree = bus.GetStateMessage<IReadOnlyCollection<ICustomerTagViewModel>,
            MessageBusTagsStateProvider>("NewCustomerTagsAddedToTree");
    }

    public IStateMessage<TagPlaceholder> AddTag { get; }

    public IStateMessage<TagPlaceholder> EditTag { get; }

    public IStateMessage<IReportRow> CloneTag { get; }

    public IStateMessage<IReportRow> RemoveTag { get; }

    public IStateMessage ResetAllTags { get; }

    public IStateMessage<Model.DataFilters.IFilter> AddTagsToBuilder { get; }
    public IStateMessage<AddMultipleTagsArgs> AddMultipleTagsToBuilder { get; }
    public IStateMessage ExpressionsLogicalOperatorChanged { get; }

    public IStateMessage<IReadOnlyCollection<ICustomerTagViewModel>> NewCustomerTagsAddedToTree { get; }
}
