/*
 * A base dialog view model that shows selectable items across several tabs and keeps a combined
 * view of what was picked. Initialize takes the tabs from GetAllTabs once, adds them, initializes
 * them in parallel, then calls RefreshSelection and picks the starting tab. A change to any tab's
 * ResultItemsCount calls RefreshSelection again. That method recomputes the total, rebuilds the
 * flat list of result groups and refreshes the commands. Accepting needs at least one selected
 * item by default, and GetResult gathers each tab's result keyed by its plural name.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Data.Utils;
using Pelberia.Editor.ViewModel.Brokers;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using DynamicData;

namespace Pelberia.Editor.ViewModel.Dialogs;

public abstract partial class SelectionDialogViewModel : DialogViewModel
{
    private ISelectionTabViewModel _selectedTab;
    /// <summary>
    /// The width starts at 700, inside a range of 700 to 2000.
    /// </summary>
    private double _width = 700;
    private double _minWidth = 700;
    private double _maxWidth = 2000;
    private int _totalItemsSelected;
    private SelectionTabResultGroup[] _tabsResultGroups;
    private bool _isDisposed;

    public IInfoDialogProvider InfoDialogProvider { get; }

    public ObservableCollection<ISelectionTabViewModel> Tabs { get; } = new ObservableCollection<ISelectionTabViewModel>();

    /// <summary>
    /// Read only inside RefreshSelection, so changing it takes effect at the next refresh. When it
    /// is true, tabs with no result items still add their groups.
    /// </summary>
    [Reactive] public partial bool ShowEmptyGroupPlaceholder { get; set; }

    /// <summary>
    /// Compared with each tab's PluralName once the tabs have loaded, so it must be set before
    /// Initialize.
    /// </summary>
    public string InitialSelectedTabName { get; set; }

    public SelectionTabResultGroup[] TabsResultGroups
    {
        get => _tabsResultGroups;
        set => this.RaiseAndSetIfChanged(ref _tabsResultGroups, value);
    }

    public ISelectionTabViewModel SelectedTab
    {
        get => _selectedTab;
        set => this.RaiseAndSetIfChanged(ref _selectedTab, value);
    }

    public double MaxWidth
    {
        get => _maxWidth;
        set => this.RaiseAndSetIfChanged(ref _maxWidth, value);
    }

    public double MinWidth
    {
        get => _minWidth;
        set => this.RaiseAndSetIfChanged(ref _minWidth, value);
    }

    public double Width
    {
        get => _width;
        set => this.RaiseAndSetIfChanged(ref _width, value);
    }

    public int TotalItemsSelected
    {
        get => _totalItemsSelected;
        set => this.RaiseAndSetIfChanged(ref _totalItemsSelected, value);
    }

	protected SelectionDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
	{
        InfoDialogProvider = appBroker.InfoDialogProvider;
	}

    protected abstract IEnumerable<ISelectionTabViewModel> GetAllTabs();

    private async Task AddTabs(IEnumerable<ISelectionTabViewModel> tabs)
    {
        Tabs.AddRange(tabs);

        // Any tab's ResultItemsCount change calls RefreshSelection; the subscription is released
        // with the dialog's Disposables.
        tabs.GetItemPropertyChangedObservable(nameof(ISelectionTabViewModel.ResultItemsCount)).Subscribe(OnTabResultItemsChanged).DisposeWith(Disposables);

        await Task.WhenAll(
            tabs.Select(async (ISelectionTabViewModel tab) =>
            {
                // StartNew with an async lambda yields a Task<Task>; unwrapping it makes the await
                // wait for Initialize to finish, so RefreshSelection below runs after the tabs
                // have loaded.
                await Task.Factory.StartNew(async () =>
                {
                    await tab.Initialize();
                    // Cleared only after Initialize completes. If a tab's Initialize throws,
                    // Task.WhenAll rethrows and the code below does not run.
                    tab.IsInitializing = false;
                }).Unwrap();
            }));

        RefreshSelection();

        if (InitialSelectedTabName is not null)
			SelectedTab = Tabs.FirstOrDefault(t => t.PluralName == InitialSelectedTabName);

        // If no tab matches InitialSelectedTabName, or it is null, the first tab is chosen; with
        // no tabs, SelectedTab stays null.
        SelectedTab ??= Tabs.FirstOrDefault();

    }

    /// <summary>
    /// Overrides that skip the base call stop the total and the groups from updating.
    /// </summary>
    protected virtual void OnTabResultItemsChanged((object Sender, PropertyChangedEventArgs PropertyChangedEventArgs) obj)
    {
        RefreshSelection();
    }

    private void RefreshSelection()
    {
        TotalItemsSelected = Tabs.Sum(t => t.ResultItemsCount);
        // For example, with counts 2, 0 and 3 and the placeholder off, only the first and third
        // tabs give groups.
        var resultGroups = Tabs
                .Where(t => ShowEmptyGroupPlaceholder || t.ResultItemsCount > 0)
                .SelectMany(t => t.GetResultGroups())
                .ToArray();
        
		// A new array is assigned on every call, so a change is raised even when the content is
		// the same. Each group gets the tab count and a flag for the final group: with three
		// groups, only index 2 gets IsLast set to true.
		TabsResultGroups = resultGroups.Select((rg, index) => rg.TapObject(o =>
        {
            o.TabsCount = Tabs.Count;
            o.IsLast = index == resultGroups.Length - 1;
		})).ToArray();
        
        // Runs after TotalItemsSelected is updated, so CanAccept sees the new count.
        RefreshCommands();
    }

    protected override bool CanAccept()
    {
        return HasValidResult;
    }

    public Dictionary<string, object[]> GetResult()
    {
        // ToDictionary throws if two tabs share a PluralName or if a PluralName is null.
        return Tabs.ToDictionary(t => t.PluralName, t => t.GetResult());
    }

    public override void Accept()
    {
        // Accepted is set to false when nothing valid is selected, and GoBack gets the same flag.
        Accepted = HasValidResult;
        GoBack(HasValidResult);
    }

    public virtual async Task Initialize()
    {
        // The tabs are made once: AddTabs lists, watches and initializes the same ones.
        await AddTabs(GetAllTabs().ToArray());
    }

    public virtual bool HasValidResult => TotalItemsSelected > 0;

    protected override void Dispose(bool disposing)
    {
        // A repeat call skips disposing the tabs, but base.Dispose still runs each time.
        if (!_isDisposed)
        {
            if (disposing)
            {

                // Only tabs that implement IDisposable are disposed.
                foreach (var disposable in Tabs.OfType<IDisposable>())
                {
                    disposable.Dispose();
                }

            }
            _isDisposed = true;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// How the dialog's view sizes its right-hand panel column; read once when the view is built.
    /// </summary>
    public SelectionRightPanelWidthType RightPanelWidthType { get; set; }
}
