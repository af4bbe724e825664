/*
 * Builds the named message-bus channels that the data-filter screens use to share filter state:
 * selected menu item, expansion, apply, cancel and complete steps, reset, editing, and the start
 * and end of data loads. The abstract base creates all eleven channels in its constructor and
 * exposes them as get-only properties, so they stay fixed for the instance's lifetime. Each
 * subclass only supplies its own type name as the contract, which keeps multi-game and
 * multi-practice traffic apart, while two instances of the same subclass on one bus share
 * channels.
 */
using System.Reactive.Concurrency;
using Pelberia.Baseball.Core.Services.StateProvider;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Core.Services;

public abstract class MessageBusCommonDataFilterStateProvider : IDataFilterStateProvider
{
    /// <summary>
    /// Each key is the contract followed directly by the property name with no separator, so the
    /// multi-game subclass's SelectedMenu key is
    /// "MessageBusMultiGameDataFilterStateProviderSelectedMenu".
    /// </summary>
    protected MessageBusCommonDataFilterStateProvider(IMessageBus bus, string contract)
    {
        // Rx's ImmediateScheduler runs scheduled work synchronously on the calling thread; this
        // one instance is handed, along with this provider, to every channel created below.
        var hotScheduler = ImmediateScheduler.Instance;

        SelectedMenu = bus.CreateStateMessage<DataFilterMenuItem>(this, contract + nameof(SelectedMenu), hotScheduler);
        IsExpanded = bus.CreateStateMessage<bool>(this, contract + nameof(IsExpanded), hotScheduler);
        ChangePlayer = bus.CreateStateMessage(this, contract + nameof(ChangePlayer), hotScheduler);
        ApplyFilter =
            bus.CreateStateMessage<DataFilterMenuItem>(this, contract + nameof(ApplyFilter), hotScheduler);
        CancelFilter = bus.CreateStateMessage<bool>(this, contract + nameof(CancelFilter), hotScheduler);

        CompleteFilter =
            bus.CreateStateMessage<DataFilterMenuItem, DataFilter>(this, contract + nameof(CompleteFilter),
                hotScheduler);

        FilterApplied = bus.CreateStateMessage<DataFilter>(this, contract + nameof(FilterApplied), hotScheduler);
        BeginLoadData = bus.CreateStateMessage<DataFilter>(this, contract + nameof(BeginLoadData), hotScheduler);
        EndLoadData = bus.CreateStateMessage<DataFilter>(this, contract + nameof(EndLoadData), hotScheduler);
        
        BeginEdit =
            bus.CreateStateMessage<DataFilterMenuItem, IDataFilter>(this, contract + nameof(BeginEdit), hotScheduler);
        ResetFilter = bus.CreateStateMessage(this, contract + nameof(ResetFilter), hotScheduler);
    }

    public IStateMessage<DataFilterMenuItem> SelectedMenu { get; }
    public IStateMessage<bool> IsExpanded { get; }
    public IStateMessage ChangePlayer { get; }
    public IStateMessage<bool> CancelFilter { get; }
    public IStateMessage<DataFilterMenuItem> ApplyFilter { get; }
    public IStateMessage<DataFilterMenuItem, DataFilter> CompleteFilter { get; }
    public IStateMessage<DataFilter> BeginLoadData { get; }
    public IStateMessage<DataFilter> EndLoadData { get; }
    public IStateMessage<DataFilter> FilterApplied { get; }
    public IStateMessage ResetFilter { get; }
    public IStateMessage<DataFilterMenuItem, IDataFilter> BeginEdit { get; }
}

public sealed class MessageBusMultiGameDataFilterStateProvider : MessageBusCommonDataFilterStateProvider, IMultiGameDataFilterStateProvider
{
    /// <summary>
    /// Uses ReactiveUI's shared MessageBus.Current, so every instance built with this constructor
    /// talks on the same bus.
    /// </summary>
    public MessageBusMultiGameDataFilterStateProvider()
        : this(MessageBus.Current)
    {
    }
    
    public MessageBusMultiGameDataFilterStateProvider(IMessageBus bus)
        : base(bus, nameof(MessageBusMultiGameDataFilterStateProvider))
    {
    }
}

public sealed class MessageBusMultiPracticeDataFilterStateProvider : MessageBusCommonDataFilterStateProvider, IMultiPracticeDataFilterStateProvider
{
    public MessageBusMultiPracticeDataFilterStateProvider()
        : this(MessageBus.Current)
    {
    }
    
    public MessageBusMultiPracticeDataFilterStateProvider(IMessageBus bus)
        : base(bus, nameof(MessageBusMultiPracticeDataFilterStateProvider))
    {
    }
}
