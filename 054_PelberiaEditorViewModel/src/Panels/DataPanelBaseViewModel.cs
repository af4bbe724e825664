/*
 * Gives panels data access and hotkey action handling. The constructor copies the data provider,
 * aggregator and online and offline services from the DataBroker and registers the panel with the
 * app action service. Derived panels implement Execute to handle actions, and the registration is
 * removed on managed disposal.
 */
using Pelberia.Client.Skia.Services;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Local;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract class DataPanelBaseViewModel<T>
        : PanelBaseViewModel<T>, IAppActionTarget where T : class
    {
        protected IDataProvider DataProvider { get; }
        protected internal IDataAggregator DataAggregator { get; }
        protected Pelberia.Data.Web.IOnline Online { get; }
        protected IOffline Offline { get; }
        protected IAppActionService AppActionService { get; }
        
        protected DataPanelBaseViewModel(
            PanelPlacement placement,
            AppBroker appBroker,
            InfrastructureBroker infrastructureBroker,
            DataBroker dataBroker) 
            : base(placement, appBroker, infrastructureBroker)
        {
            DataProvider = dataBroker.DataProvider;
            DataAggregator = dataBroker.DataAggregator;
            Online = dataBroker.Online;
            Offline = dataBroker.Offline;
            AppActionService = appBroker.AppActionService;
            // Registration happens before any derived constructor body runs, and is undone only by
            // Dispose(true).
            AppActionService.Register(this);
        }
        
        public abstract bool Execute(ActionKeys action, Client.Skia.Services.HotKey key);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the managed disposal path unregisters, so a call with disposing set to
                // false leaves the registration in place.
                AppActionService.Unregister(this);
            }

            base.Dispose(disposing);
        }
    }
}
