/*
 * Edits the label list of one saved application state in a modal dialog. OnNavigatedTo copies the
 * state's labels into an editable list and loads every known label for suggestions; the add and
 * delete commands change that list, and confirming returns a snapshot as the modal result. At most
 * five labels are allowed, enforced through the add command's can-execute.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using TelvaRia.Core.Services.AppState;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.AppState;

/// <summary>
/// Not cached, so each dialog opening gets a fresh instance that may be disposed afterwards.
/// </summary>
[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class EditStateLabelsViewModel : ModalViewModelBase<LabelsEditArgs>, INavigationTargetAsync<ApplicationStateInfo>
{
    private const int MaxLabelsCount = 5;
    
    private readonly IAppStateLabelsProvider _appStateLabelsProvider;
    private IReadOnlyCollection<string>? _allLabelsSet;
    private string? _newLabel;

    private ApplicationStateInfo? _appStateInfoContext;

    public EditStateLabelsViewModel(IAppStateLabelsProvider appStateLabelsProvider) : base("Edit Labels")
    {
        _appStateLabelsProvider = appStateLabelsProvider;
        
        Labels = new ReactiveList<string>();
        // Add is enabled only while CanAddLabel emits true.
        AddLabelCommand = ReactiveCommand.Create<string>(AddLabel, CanAddLabel());
        DeleteLabelCommand = ReactiveCommand.Create<string>(DeleteLabel);
    }

    protected override void Dispose(bool disposing)
    {
        _appStateInfoContext = null;
        
        base.Dispose(disposing);
    }

    public ICommand AddLabelCommand { get; }

    public ICommand DeleteLabelCommand { get; }

    public IReactiveList<string> Labels { get; }

    public IReadOnlyCollection<string>? AllLabelsSet
    {
        get => _allLabelsSet;
        private set => this.RaiseAndSetIfChanged(ref _allLabelsSet, value);
    }

    public string? NewLabel
    {
        get => _newLabel;
        set => this.RaiseAndSetIfChanged(ref _newLabel, value);
    }

    /// <summary>
    /// Resets every field so no earlier editing state leaks in; the state's own labels are copied,
    /// not edited in place.
    /// </summary>
    public Task OnNavigatedTo(ApplicationStateInfo stateInfo)
    {
        _appStateInfoContext = stateInfo;
        
        Labels.Clear();
        NewLabel = string.Empty;
        AllLabelsSet = _appStateLabelsProvider.GetLabels();

        if (stateInfo.Labels.Any())
        {
            Labels.AddRange(stateInfo.Labels);
        }

        return Task.CompletedTask;
    }

    protected override Task OnYes()
    {
        // Returns an array snapshot, so later list changes don't affect the result.
        SetModalResult(new LabelsEditArgs(Labels.ToArray()));
        
        return Task.CompletedTask;
    }

    private IObservable<bool> CanAddLabel()
    {
        return this.WhenAnyValue(vm => vm.NewLabel)
            .CombineLatest(Labels.WhenAnyValue(l => l.Count), (newLabel, labelsCount) => (newLabel, labelsCount))
            .Select(values => !string.IsNullOrEmpty(values.newLabel) && values.labelsCount < MaxLabelsCount);
    }

    private void AddLabel(string? newLabel)
    {
        if (Labels.Contains(NewLabel))
        {
            return;
        }
        
        Labels.Add(newLabel);
    }
    
    private void DeleteLabel(string? newLabel)
    {
        // Deleting a label not in the list is a no-op.
        if (!Labels.Contains(newLabel))
        {
            return;
        }
        
        Labels.Remove(newLabel);
    }
}

/// <summary>
/// Result of the label dialog: the final label list chosen by the user.
/// </summary>
public class LabelsEditArgs
{
    public LabelsEditArgs(IReadOnlyCollection<string> labels)
    {
        Labels = labels;
    }

    public IReadOnlyCollection<string> Labels { get; }
}
