/*
 * Base for stores of one GenericItem type that reload whenever the current user changes. Each
 * change clears derived state under LockObject. With no user signed in it raises UserDataLoaded at
 * once; otherwise it starts a background load that fetches all items of StoreType, hands them to
 * OnLoadAsync, and marks the store loaded only if the same user is still current. SaveItemsAsync
 * writes batches through the data aggregator, and load and save failures are logged rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local
{
    public abstract class GenericItemsInfoStoreBase
    {
        private readonly IUserContext _userContext;
        private readonly IDataProvider _dataProvider;

        protected GenericItemsInfoStoreBase(IUserContext userContext, IDataProvider dataProvider, IDataAggregator dataAggregator)
        {
            _userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            DataAggregator = dataAggregator ?? throw new ArgumentNullException(nameof(dataAggregator));

            // Subscribing and running the handler here means ResetState and the first load start
            // during the base constructor, before any derived constructor body runs.
            _userContext.Changed += UserContextChanged;
            UserContextChanged();
        }

        private IDataAggregator DataAggregator { get; }
        protected abstract GenericItemType StoreType { get; }

        public event Action UserDataLoaded;

        public bool IsLoaded { get; set; } = false;

        protected virtual void ResetState()
        {
        }

        protected abstract Task OnLoadAsync(IEnumerable<GenericItem> items, string userName);

        protected readonly object LockObject = new object();

        protected async Task SaveItemsAsync
        (
            IEnumerable<GenericItem> itemsToCreate,
            IEnumerable<GenericItem> itemsToUpdate,
            IEnumerable<string> itemIdsToDelete)
        {
            try
            {
                // Null sequences count as empty, and empty batches make no call; create, update
                // and delete then run in that order, each awaited before the next.
                var createGenericItems = (itemsToCreate?.ToArray() ?? Array.Empty<GenericItem>());
                var updateItems = (itemsToUpdate?.ToArray() ?? Array.Empty<GenericItem>());
                var deleteItemIds = (itemIdsToDelete?.ToArray() ?? Array.Empty<string>());

                if(createGenericItems.Length != 0)
                    await DataAggregator.GenericItems.Create(createGenericItems).ConfigureAwait(false);
                if (updateItems.Length != 0)
                    await DataAggregator.GenericItems.Update(updateItems).ConfigureAwait(false);
                if (deleteItemIds.Length != 0)
                    await DataAggregator.GenericItems.Delete(deleteItemIds).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers cannot tell whether any batch was
                // written.
                Log.Error(ex, "Failed to save GenericItems of type {StoreType}", StoreType);             
            }
        }

        void UserContextChanged()
        {
            var loadedUser = _userContext.Current?.UserName;
            lock (LockObject)
            {
                IsLoaded = false;
                ResetState();
            }
            
            if (string.IsNullOrWhiteSpace(loadedUser))
            {
                UserDataLoaded?.Invoke();
                return;
            }
            // Not awaited: the handler returns while loading continues, and completion is reported
            // through UserDataLoaded.
            LoadAsync(loadedUser);
        }

       

        private async Task LoadAsync(string userName)
        {
            try
            {
                var items = (await _dataProvider.GenericItems.GetAllByType(StoreType).ConfigureAwait(false)).ToArray();
                await OnLoadAsync(items, userName).ConfigureAwait(false);

                lock (LockObject)
                {
                    // A slower load for an earlier user must not mark the store loaded for the
                    // user who replaced it.
                    if (_userContext.Current?.UserName == userName)
                    {
                        IsLoaded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to load GenericItems of type {StoreType}", StoreType);
            }
            // Raised after both success and failure, so listeners must check IsLoaded.
            UserDataLoaded?.Invoke();
        }
    }
}
