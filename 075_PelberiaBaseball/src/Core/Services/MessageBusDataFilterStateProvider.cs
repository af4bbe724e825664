/*
 * Builds the set of data-filter state messages on a ReactiveUI message bus, so view models that
 * share one bus can exchange filter events. The constructor creates each message once by passing
 * the bus this provider, the property's name and a single scheduler, then exposes it through a
 * get-only property. Two messages carry no payload, most carry one value, and two pair a menu item
 * with a filter.
 */
using System.Reactive.Concurrency;
using ReactiveUI;
using Pelberia.Baseball.Core.Services.StateProvider;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

public sealed class MessageBusDataFilterStateProvider : IDataFilterStateProvider
{
    /// <summary>
    /// Binds to the process-wide MessageBus.Current, so every instance built this way shares one
    /// bus.
    /// </summary>
    public MessageBusDataFilterStateProvider() : this(MessageBus.Current)
    {
    }

    public MessageBusDataFilterStateProvider(IMessageBus bus)
    {
        // ImmediateScheduler runs scheduled work synchronously on the calling thread instead of
        // queuing it.
        var scheduler = ImmediateScheduler.Instance;

        // Using nameof ties each key to its property name, so renaming a property also renames its
        // key.
        this.SelectedMenu = bus.CreateStateMessage<DataFilterMenuItem>(this, nameof(SelectedMenu), scheduler);
        this.IsExpanded = bus.CreateStateMessage<bool>(this, nameof(IsExpanded), scheduler);
        this.ChangePlayer = bus.CreateStateMessage(this, nameof(ChangePlayer), scheduler);
        this.ApplyFilter = bus.CreateStateMessage<DataFilterMenuItem>(this, nameof(ApplyFilter), scheduler);
        this.CancelFilter = bus.CreateStateMessage<bool>(this, nameof(CancelFilter), scheduler);
        this.CompleteFilter = bus.CreateStateMessage<DataFilterMenuItem, DataFilter>(this, nameof(CompleteFilter), scheduler);
        this.FilterApplied = bus.CreateStateMessage<DataFilter>(this, nameof(FilterApplied), scheduler);
        this.BeginLoadData = bus.CreateStateMessage<DataFilter>(this, nameof(BeginLoadData), scheduler);
        this.EndLoadData = bus.CreateStateMessage<DataFilter>(this, nameof(EndLoadData), scheduler);
        this.BeginEdit = bus.CreateStateMessage<DataFilterMenuItem, IDataFilter>(this, nameof(BeginEdit), scheduler);
        this.ResetFilter = bus.CreateStateMessage(this, nameof(ResetFilter), scheduler);
    }

    public override string ToString()
    {
        return "DataFilterState";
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
