/*
 * Wraps an ApplicationStateInfo model for display, exposing its name, its labels and a selection
 * flag whose changes observers can receive through Subscribe. Label editing runs through
 * EditLabelsCommand: it proceeds only for the current user's own non-legacy entries, opens a
 * modal, writes back the labels it returns, then calls EditLabelsCallback.
 */
using ReactiveUI;
using System.Windows.Input;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.AppState;

public class AppStateInfoViewModel : ViewModelBase<ApplicationStateInfo>, IAppStateInfoViewModel
{
    private readonly IAuthenticationService _authenticationService;
    private readonly IAppModalsService _modalsService;
    private readonly IObservable<bool> _selectedObservable;
    private bool _isSelected;

    public AppStateInfoViewModel(IAuthenticationService authenticationService, IAppModalsService modalsService)
    {
        _authenticationService = authenticationService;
        _modalsService = modalsService;

        // Maps each later change of IsSelected to its new bool value; Subscribe passes this stream
        // straight to observers.
        _selectedObservable = this.ObservableForProperty(vm => vm.IsSelected, vm => vm);

        EditLabelsCommand = ReactiveCommand.CreateFromTask(EditLabels);
    }

    protected override void Dispose(bool disposing)
    {
        // Dropping the callback means a disposed view model holds no reference to its owner and
        // can no longer notify it.
        EditLabelsCallback = null;
        base.Dispose(disposing);
    }

    public ICommand EditLabelsCommand { get; }

    public Action<AppStateInfoViewModel>? EditLabelsCallback { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set => this.RaiseAndSetIfChanged(ref _isSelected, value);
    }

    public string Name
    {
        get => Model.Name;
        set
        {
            Model.Name = value;
            this.RaisePropertyChanged();
        }
    }

    public IReadOnlyCollection<string> Labels
    {
        get => Model.Labels;
        set
        {
            // A null assignment stays null; any other collection is copied into an array.
            Model.Labels = value?.ToArray();
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Ownership is decided by matching the creator to the signed-in user's username.
    /// </summary>
    public bool IsOwner => Model.CreatedBy == _authenticationService.CurrentUser.Username;
    public bool CanEditLabels => IsOwner && !Model.IsLegacy;

    ApplicationStateInfo ISelectableModel<ApplicationStateInfo>.Model => Model;

    public IDisposable Subscribe(IObserver<bool> observer) => _selectedObservable.Subscribe(observer);

    private async Task EditLabels()
    {
        if (!CanEditLabels)
            return;

        // A null result from the modal ends the edit with nothing changed.
        var args = await _modalsService.OpenEditLabels(Model);
        if (args == null)
            return;

        // Going through the Labels setter updates the model and raises the change before the
        // callback runs.
        Labels = args.Labels.ToArray();

        EditLabelsCallback?.Invoke(this);
    }
}
