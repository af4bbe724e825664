using System;
using System.Reactive;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Common;

namespace TelvaRia.Core.Services.Messaging;

/// <summary>
/// Represents the filtering messages broker, created for specific app component (using Split Scope)
/// </summary>
public interface IComponentAwareFilteringMessageBroker : IDisposableParent, IDisposable
{
    /// <summary>
    ///  Notifies about composite filter changes
    /// </summary>
    IObservable<ICompositeFilter> CompositeFilterChanged { get; }

    /// <summary>
    /// Tells the component to refresh all the filters externally
    /// </summary>
    IObservable<Unit> RefreshData { get;  }

    /// <summary>
    /// Tells the component to update it's filters based on given team filter
    /// </summary>
    IObservable<TeamFilter> ApplyTeamFilter { get; }

    /// <summary>
    /// Tells the component to update all associated filters to match the given filter
    /// </summary>
    IObservable<IDataFilter> ApplyFilter { get;  }
}
