/*
 * Shows a modal dialog where the user picks one of three reset modes, and returns the chosen mode
 * as the modal result. The constructor only registers a loader for the options. OnNavigatedTo
 * fills the options and preselects the first one. The Yes command turns on once a selection exists
 * and passes the selected mode to SetModalResult.
 */
using DynamicData.Kernel;
using ReactiveUI;
using TelvaRia.Core.Services.AppState;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Services;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Services;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.AppState;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class ResetStateViewModel : ModalViewModelBase<ResetMode>, INavigationTargetAsync
{
    private ILoadableCollectionEx<SelectableModel<EnumEntity<ResetMode>>> _options;

    public ResetStateViewModel(
        ITeamsService teamsService,
        IAppStateLabelsProvider appStateLabelsProvider,
        IAppStateViewModelFactory appStateViewModelFactory,
        IMessageBoxService messageBoxService)
        : base("Reset")
    {
        Options = new LoadableCollectionEx<SelectableModel<EnumEntity<ResetMode>>>
        {
            PreserveSelectionType = PreserveSelectionType.SetAfterLoad
        };

        // This only registers the loader; nothing is produced until OnNavigatedTo awaits Load, so
        // Options is empty right after construction.
        Options.InitLoad(cancelToken => GetOptions());
    }

    public ILoadableCollectionEx<SelectableModel<EnumEntity<ResetMode>>> Options
    {
        get => _options;
        private set => this.RaiseAndSetIfChanged(ref _options, value);
    }

    public async Task OnNavigatedTo()
    {
        await Options.Load();
        // Runs after loading finishes, so the preselected item is All, the first entry from
        // GetOptions.
        Options.Selected = Options.First();
    }

    protected override Task OnYes()
    {
        SetModalResult(Options.Selected.Model.Value);
        return Task.CompletedTask;
    }

    protected override IObservable<bool> CanExecuteYes()
    {
        // Never emits false: it stays silent until Options is non-null and holds a non-null
        // Selected, then emits true for each non-null selection.
        return this.WhenAnyValue(vm => vm.Options)
            .Where(options => options != null)
            .SelectMany(options => options.WhenAnyValue(o => o.Selected))
            .Where(option => option != null)
            .Select(_ => true);
    }

    private Task<IEnumerable<SelectableModel<EnumEntity<ResetMode>>>> GetOptions()
    {
        // The order here sets the display order and which mode gets preselected; every option
        // starts unselected.
        return Task.FromResult(new[]
        {
            ResetMode.All,
            ResetMode.FiltersOnly,
            ResetMode.ReportsOnly
        }
        .Select(option => new SelectableModel<EnumEntity<ResetMode>>(new EnumEntity<ResetMode>(option), false)));
    }
}
