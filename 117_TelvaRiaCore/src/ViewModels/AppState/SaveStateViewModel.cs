/*
 * Shows a dialog that saves the ApplicationState it receives on navigation, and lets the user
 * delete their own saved entries and edit labels. On navigation it stores the state, clears the
 * name and filter text, and loads the list of saved entries while showing a busy indicator.
 * Selecting a list item copies its name and labels into NewState, and typing a name clears the
 * list selection; two flags stop these two subscriptions from triggering each other. On Yes, the
 * name, labels and creator from NewState are written onto the stored state, which is sent with the
 * selected entry's id, or null if nothing is selected.
 */
using ReactiveUI;
using Serilog;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.AppState;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;
using Pelberia.Common;
using Pelberia.Common.Services;
using System.Reactive.Linq;
using System.Windows.Input;

namespace TelvaRia.Core.ViewModels.AppState;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class SaveStateViewModel : ModalViewModelBase<bool>, INavigationTargetAsync<ApplicationState>
{
    private readonly IAppStatesDataProvider _appStateDataProvider;
    private readonly IAppStateLabelsProvider _appStateLabelsProvider;
    private readonly IAppStateViewModelFactory _appStateViewModelFactory;
    private readonly IMessageBoxService _messageBoxService;
    /// <summary>
    /// SaveState writes into this object, so OnNavigatedTo must run before Yes is executed.
    /// </summary>
    private ApplicationState _stateToSave;
    /// <summary>
    /// True while OnStateSelected rewrites NewState.Name, so the Name subscription does not treat
    /// that change as typing and clear the selection.
    /// </summary>
    private bool _isPromptingName;
    /// <summary>
    /// True while ClearAppStatesSelection runs, so the selection change it raises is not copied
    /// back into NewState.
    /// </summary>
    private bool _isClearingSelection;

    public SaveStateViewModel(
        IAppStatesDataProvider appStateDataProvider,
        IAuthenticationService authenticationService,
        IAppStateLabelsProvider appStateLabelsProvider,
        IAppStateViewModelFactory appStateViewModelFactory,
        IMessageBoxService messageBoxService)
        : base("Save")
    {
        _appStateDataProvider = appStateDataProvider;
        _appStateLabelsProvider = appStateLabelsProvider;
        _appStateViewModelFactory = appStateViewModelFactory;
        _messageBoxService = messageBoxService;

        // CreatedBy is taken from the current user at construction; SaveState later copies it onto
        // the saved state.
        NewState = _appStateViewModelFactory.GetAppStateInfoViewModel(new ApplicationStateInfo { CreatedBy = authenticationService.CurrentUser.Username });
        NewState.DisposeWith(this);

        AppStates = appStateViewModelFactory.GetAppStatesViewModel();
        AppStates.DisposeWith(this);

        // Created after NewState and AppStates are assigned, so CanExecuteYes can wire their
        // observables instead of returning null.
        var yesCommand = ReactiveCommand.Create<Task>(OnYes, CanExecuteYes());
        var deleteStateCommand = ReactiveCommand.CreateFromTask<AppStateInfoViewModel>(DeleteState);

        yesCommand.DisposeWith(this);
        deleteStateCommand.DisposeWith(this);

        YesCommand = yesCommand;
        DeleteStateCommand = deleteStateCommand;

        AppStates.ItemSelectionChanged
            .Where(_ => !_isClearingSelection)
            .SafeSubscribe(item => OnStateSelected(item))
            .DisposeWith(this);
        
        // Each completed load refills the shared labels provider from all loaded items.
        AppStates.Loaded
            .SafeSubscribe(_ => UpdateProviderLabels())
            .DisposeWith(this);

        AppStates.LabelsEdited
            .SafeSubscribeAsync(OnLabelsEdited)
            .DisposeWith(this);

        NewState.WhenAnyValue(vm => vm.Name)
            .Where(_ => !_isPromptingName)
            .SafeSubscribe(_ => ClearAppStatesSelection())
            .DisposeWith(this);
    }

    protected override void Dispose(bool disposing)
    {
        _stateToSave = null;
        // Empties the shared labels provider that UpdateProviderLabels fills.
        _appStateLabelsProvider.Clear();

        YesCommand = null;
        DeleteStateCommand = null;

        base.Dispose(disposing);
    }

    public AppStatesViewModel AppStates { get; }

    public ICommand DeleteStateCommand { get; private set; }

    public IAppStateInfoViewModel NewState { get; }

    public async Task OnNavigatedTo(ApplicationState appState)
    {
        _stateToSave = appState;

        // Because _isPromptingName is false here, clearing the name also fires the Name
        // subscription, which drops any selection left from earlier.
        NewState.Name = string.Empty;
        AppStates.FilteringQuery = string.Empty;

        await LoadData();
    }

    protected override IObservable<bool> CanExecuteYes()
    {
        if (NewState == null || AppStates == null) return null;

        var nameObservable = NewState.WhenAnyValue(m => m.Name);
        var busyObservable = this.WhenAnyValue(vm => vm.IsBusy).StartWith(false);
        var selectedItemNotVisibleObservable = AppStates.WhenAnyValue(vm => vm.IsSelectedItemNotVisible).StartWith(false);

        // Example: name "Q1", not busy and the selected item visible gives true; an empty name, an
        // active MakeBusy or a selected item hidden by the filter gives false. CombineLatest waits
        // until every source has emitted, so StartWith(false) lets it emit once the name is known.
        return nameObservable.CombineLatest(busyObservable, selectedItemNotVisibleObservable,
            (name, isBusy, selectedItemNotVisible) => new { name, isBusy, selectedItemNotVisible })
            .Select(values => !string.IsNullOrEmpty(values.name)
                              && !values.isBusy && !values.selectedItemNotVisible);
    }

    protected override IObservable<bool> CanExecuteCancel()
    {
        return this.WhenAnyValue(vm => vm.IsBusy)
            .Select(isBusy => !isBusy);
    }

    protected override async Task OnYes()
    {
        try
        {
            await SaveState();
            // The base Yes handling runs only after a successful save; if the save throws, it is
            // skipped and the error is shown instead.
            await base.OnYes();
        }
        catch (Exception e)
        {
            await _messageBoxService.LogErrorAndNotify(e, "An error occurred. Save failed.");
        }
    }

    private async Task SaveState()
    {
        using (MakeBusy("Saving..."))
        {
            _stateToSave.Name = NewState.Name;
            // Copies the labels into a new array, or stays null when NewState has no labels.
            _stateToSave.Labels = NewState.Labels?.ToArray();
            _stateToSave.CreatedBy = NewState.Model.CreatedBy;

            // Null when no list entry is selected; it is passed to the provider together with the
            // state.
            var id = AppStates.GetSelectedItem()?.Model?.Id;

            await _appStateDataProvider.SaveReportsState(_stateToSave, id);
        }
    }

    private void OnStateSelected(IAppStateInfoViewModel state)
    {
        try
        {
            _isPromptingName = true;

            // Deselection events also arrive here; they blank the name and labels instead of
            // copying the item.
            if (!state.IsSelected)
            {
                NewState.Name = string.Empty;
                NewState.Labels = Array.Empty<string>();
                return;
            }

            NewState.Name = state?.Name ?? string.Empty;
            NewState.Labels = state?.Labels ?? Array.Empty<string>();
        }
        finally
        {
            _isPromptingName = false;
        }
    }

    private void ClearAppStatesSelection()
    {
        try
        {
            _isClearingSelection = true;

            // Labels are wiped only when a selection existed, because they came from that item;
            // labels entered with no selection are kept.
            if (AppStates.HasSelection && NewState.Labels.Any())
            {
                NewState.Labels = Array.Empty<string>();
            }

            // Runs while the flag is set, so the constructor's subscription filters out the
            // selection change this raises.
            AppStates.ClearSelection();
        }
        finally
        {
            _isClearingSelection = false;
        }
    }

    private async Task LoadData()
    {
        try
        {
            using (MakeBusy("Loading..."))
            {
                await AppStates.Load();
            }
        }
        catch (HttpRequestException e)
        {
            await _messageBoxService.LogErrorAndNotify(e, "An error occurred. Unable to load saved reports and filters.");
        }
        catch (TimeoutException e)
        {
            await _messageBoxService.LogErrorAndNotify(e, "An error occurred. Unable to load saved reports and filters. Connection has timed out.");
        }
    }

    private async Task DeleteState(AppStateInfoViewModel state)
    {
        // For states the user does not own, nothing happens and no prompt is shown.
        if (!state.IsOwner) return;

        var confirmation = await _messageBoxService.ShowMessage("Delete", "Are you sure you want to delete selected state?", MessageButtons.YesNo);
        if (confirmation != true) return;

        try
        {
            using (MakeBusy("Deleting..."))
            {
                await _appStateDataProvider.DeleteSavedReportsState(state.Model.Id);
            }

            // Reloading after deletion also refreshes the provider labels through the Loaded
            // subscription.
            await LoadData();
        }
        catch (HttpRequestException e)
        {
            await _messageBoxService.LogErrorAndNotify(e, "An error occurred. Unable delete saved report.");
        }
        catch (TimeoutException e)
        {
            await _messageBoxService.LogErrorAndNotify(e, "An error occurred. Unable delete saved report. Connection has timed out.");
        }
    }

    private async Task OnLabelsEdited(IAppStateInfoViewModel itemViewModel)
    {
        try
        {
            using (MakeBusy("Saving labels..."))
            {
                // The provider is refreshed from the in-memory items before the server call, so it
                // reflects the edit even if that call fails.
                UpdateProviderLabels();

                await _appStateDataProvider.UpdateSavedReportsLabels(itemViewModel.Model.Id, itemViewModel.Labels);
            }
        }
        catch (HttpRequestException e)
        {
            await _messageBoxService.LogErrorAndNotify(e, "An error occurred. Unable to save labels.");
        }
        catch (TimeoutException e)
        {
            await _messageBoxService.LogErrorAndNotify(e, "An error occurred. Unable to save labels. Connection has timed out.");
        }
    }

    private void UpdateProviderLabels()
    {
        var loadedStates = AppStates
            .GetAllItems()
            .Select(vm => vm.Model)
            .ToArray();

        _appStateLabelsProvider.LoadLabels(loadedStates);
    }
}
