/*
 * Event-aware service base that also holds a data provider and a data aggregator for subclasses.
 * Both are stored as passed, without null checks, and are publicly readable.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Services;

public abstract class DataServiceBase : ServiceWithEvents
{
    #region Properties

    public IDataProvider DataProvider { get; }

    public IDataAggregator DataAggregator { get; }

    #endregion

    #region Constructors

    protected DataServiceBase(IEventManager eventsManager, IDataProvider dataProvider,
        IDataAggregator dataAggregator)
        : base(eventsManager)
    {
        DataProvider = dataProvider;
        DataAggregator = dataAggregator;
    }
    #endregion
}
