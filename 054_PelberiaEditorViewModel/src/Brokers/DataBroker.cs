/*
 * Groups four data services behind one object built from a dependency injection container. Each
 * property passes its Lazy field by ref to the container's GetServiceOrDefaultLazy, so that call
 * can assign the field. The fields start null because the constructor stores only the container.
 */
using System;
using Pelberia.Data.Commands;
using Pelberia.Data.Local;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.ViewModel.Brokers;

public class DataBroker
{
    private readonly IDependencyInjectionContainer _container;
    
    #region Services

    private Lazy<IDataProvider> _dataProvider;
    public IDataProvider DataProvider => _container.GetServiceOrDefaultLazy(ref _dataProvider);
    
    private Lazy<IDataAggregator>? _dataAggregator;
    public IDataAggregator DataAggregator => _container.GetServiceOrDefaultLazy(ref _dataAggregator);

    private Lazy<IOnline> _online;
    public IOnline Online => _container.GetServiceOrDefaultLazy(ref _online);

    private Lazy<IOffline> _offline;
    public IOffline Offline => _container.GetServiceOrDefaultLazy(ref _offline);

    #endregion

    public DataBroker(IDependencyInjectionContainer container)
    {
        _container = container;
    }
}
