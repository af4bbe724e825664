/*
 * Modal dialog that lets the user pick a saved application state and returns the loaded state as
 * its result. Opening it clears the filter query and loads the list through AppStatesViewModel,
 * reporting timeout and HTTP failures in a message box. Confirming fetches the full state of the
 * selected entry; errors there are reported and leave the modal result unset.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Services;
using Pelberia.Common;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.AppState;

namespace TelvaRia.Core.ViewModels.AppState;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class LoadStateViewModel : ModalViewModelBase<ApplicationState>, INavigationTargetAsync
{
    private readonly IAppStatesDataProvider _appStateDataProvider;
    private readonly IMessageBoxService _messageBoxService;

    public LoadStateViewModel(IAppStatesDataProvider appStateDataProvider, IAppStateViewModelFactory appStateViewModelFactory, IMessageBoxService messageBoxService)
        : base("Load")
    {
        _appStateDataProvider = appStateDataProvider;
        _messageBoxService = messageBoxService;

        // The list view model is disposed together with this dialog.
        AppStates = appStateViewModelFactory.GetAppStatesViewModel();
        AppStates.DisposeWith(this);

        YesCommand = ReactiveCommand.CreateFromTask(OnYes, CanExecuteYes());
    }

    public AppStatesViewModel AppStates { get; }

    public async Task OnNavigatedTo()
    {
        try
        {
            using (MakeBusy("Loading saved data..."))
            {
                // The query is cleared so the list opens unfiltered by text.
                AppStates.FilteringQuery = string.Empty;
                await AppStates.Load();
            }
        }
        catch (TimeoutException timeoutEx)
        {
            await _messageBoxService.LogErrorAndNotify(timeoutEx, "An error occurred, could not load saved reports. Connection has timed out.");
        }
        catch (System.Net.Http.HttpRequestException httpEx)
        {
            await _messageBoxService.LogErrorAndNotify(httpEx, "An error occurred, could not load saved reports.");
        }
    }

    /// <summary>
    /// StartWith(false) lets CombineLatest emit before busy or visibility change. Yes needs a
    /// selection, an idle dialog and a visible selected item; e.g. a selected item hidden by the
    /// query disables Yes.
    /// </summary>
    protected override IObservable<bool> CanExecuteYes() =>
        AppStates?
            .WhenAnyValue(s => s.HasSelection)
            .CombineLatest(
                this.WhenAnyValue(vm => vm.IsBusy).StartWith(false),
                AppStates.WhenAnyValue(vm => vm.IsSelectedItemNotVisible).StartWith(false),
                (hasSelection, isBusy, selectedItemNotVisible) => (hasSelection, isBusy, selectedItemNotVisible))
            .Select(values => values.hasSelection && !values.isBusy && !values.selectedItemNotVisible);

    /// <summary>
    /// Cancel is blocked while a load is running.
    /// </summary>
    protected override IObservable<bool> CanExecuteCancel() => this.WhenAnyValue(vm => vm.IsBusy).Select(isBusy => !isBusy);
    
    protected override async Task OnYes()
    {
        try
        {
            // The result is set only when LoadState completes; any exception is logged and shown
            // instead.
            SetModalResult(await LoadState());
        }
        catch (Exception exception)
        {
            await _messageBoxService.LogErrorAndNotify(exception, "An error occurred. Load failed.");
        }
    }
    
    private async Task<ApplicationState> LoadState()
    {
        using (MakeBusy("Loading..."))
        {
            var stateInfo = AppStates.GetSelectedItem().Model;

            // Id and IsLegacy together tell the provider which store holds the state.
            return await _appStateDataProvider.GetSavedReportsState(stateInfo.Id, stateInfo.IsLegacy);
        }
    }
}
