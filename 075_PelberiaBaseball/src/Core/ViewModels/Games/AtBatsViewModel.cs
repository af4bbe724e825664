/*
 * Holds the at-bat list for a game's selected at-bats and keeps a single item marked selected. It
 * syncs that selection both ways with the shared game state provider, and it drives previous/next
 * arrow commands. The list comes from the provider's SelectedAtBats stream. Each new list re-links
 * the selection to the provider's SelectedAtBat stream. Telemetry is sent only for user changes,
 * tagged "list" or "arrows"; changes pushed in from the provider state are not tracked.
 */
using System.Collections;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using DynamicData;
using JetBrains.Annotations;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class AtBatsViewModel<T> : ViewModelBase<IList<ISelectableModel<AtBat>>>
    where T : Game
{
    private readonly ICommonGameStateProvider<T> _stateProvider;
    private readonly ISingleGameTelemetry _singleGameTelemetry;
    private readonly ReactiveCommand<Unit> _prevAtBatCommand;
    private readonly ReactiveCommand<Unit> _nextAtBatCommand;

    private ISelectableModel<AtBat>? _selectedItem;
    /// <summary>
    /// Set only while an arrow command changes the selection, so the setter skips its "list"
    /// telemetry and the command can report "arrows" instead.
    /// </summary>
    private bool _atBatSelectionFromArrows;
    /// <summary>
    /// Set only while the provider's selected at-bat is being applied, so that change raises no
    /// telemetry at all.
    /// </summary>
    private bool _atBatSelectionFromState;
    private ISubject<Unit> _collectionChanged = new Subject<Unit>();

    private AtBatsViewModel()
    {
    }

    public AtBatsViewModel(
        ICommonGameStateProvider<T> stateProvider,
        ISingleGameTelemetry singleGameTelemetry)
    {
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);

        _stateProvider = stateProvider;
        _singleGameTelemetry = singleGameTelemetry;
        // Both commands re-check whether they can run whenever the list or the selection changes,
        // or when _collectionChanged emits.
        var modelChanged = Observable.Merge(
            this.WhenAnyValue(vm => vm.Model, vm => vm.SelectedItem, (_, _) => Unit.Default),
            _collectionChanged);
        _prevAtBatCommand = ReactiveCommandFactory.Create(
            modelChanged.Select(_ => CanExecutePrevAtBatCommand),
            () => SelectNextOrPrevAtBat(-1));

        _nextAtBatCommand = ReactiveCommandFactory.Create(
            modelChanged.Select(_ => CanExecuteNextAtBatCommand),
            () => SelectNextOrPrevAtBat(1));

        // Each new list replaces the model even if it looks equal, and a null sequence gives a
        // null model; OnModelChanged then runs for that list.
        _stateProvider.SelectedAtBats
            .ListenIncludeLatest(
                this,
                atBats =>
                {
                    SetModelForced(atBats?.ToList());
                })
            .DisposeWith(this);
    }

    [UsedImplicitly]
    public ICommand PrevAtBatCommand
    {
        get
        {
            return _prevAtBatCommand;
        }
    }

    [UsedImplicitly]
    public ICommand NextAtBatCommand
    {
        get
        {
            return _nextAtBatCommand;
        }
    }

    private bool CanExecutePrevAtBatCommand
    {
        get
        {
            // Reference comparison with the first item disables "previous" at the start of the
            // list; an empty list or no selection also disables it.
            return _selectedItem != null && Model != null && Model.Any() && !ReferenceEquals(_selectedItem, Model.First());
        }
    }

    private bool CanExecuteNextAtBatCommand
    {
        get
        {
            // Same rule as above, but against the last item, so "next" stops at the end of the
            // list.
            return _selectedItem != null && Model != null && Model.Any() && !ReferenceEquals(_selectedItem, Model.Last());
        }
    }

    [UsedImplicitly]
    public ISelectableModel<AtBat>? SelectedItem
    {
        get
        {
            return _selectedItem;
        }
        set
        {
            // Re-assigning the same instance is a no-op, so IsSelected, change notification and
            // telemetry fire only on a real change.
            if (ReferenceEquals(_selectedItem, value))
            {
                return;
            }

            // Clearing the old item's flag first keeps at most one item with IsSelected set.
            if (_selectedItem != null)
            {
                _selectedItem.IsSelected = false;
            }

            _selectedItem = value;
            if (_selectedItem != null)
            {
                _selectedItem.IsSelected = true;
            }

            this.RaisePropertyChanged(nameof(SelectedItem));

            if (!_atBatSelectionFromArrows && !_atBatSelectionFromState)
            {
                TrackAtBatSelected("list");
            }
        }
    }

    private void SelectNextOrPrevAtBat(int move)
    {
        // Steps by reference position, e.g. selected at index 2 with move -1 picks index 1. The
        // CanExecute guards keep the result inside the list while the command is enabled.
        var index = Model.IndexOf(_selectedItem);
        index += move;
        _atBatSelectionFromArrows = true;
        try
        {
            SelectedItem = Model[index];
        }
        finally
        {
            // Reset in finally so a throwing assignment cannot leave later list clicks untracked.
            _atBatSelectionFromArrows = false;
        }
        TrackAtBatSelected("arrows");
    }

    protected override void OnModelChanged()
    {
        // With no list there is nothing to select into, so no provider links are made.
        if (Model is null)
        {
            return;
        }

        _stateProvider.SelectedAtBat
            .ListenIncludeLatest(
                this,
                selectedAtBat =>
                {
                    _atBatSelectionFromState = true;
                    try
                    {
                        // The provider's value becomes the selection directly, so it is expected
                        // to be one of the items in the current list.
                        SelectedItem = selectedAtBat;
                    }
                    finally
                    {
                        _atBatSelectionFromState = false;
                    }
                })
            .DisposeWithModel(this);
        // Skip(1) drops the value WhenAnyValue emits at once on subscribe, so only later selection
        // changes are pushed back to the provider.
        this.WhenAnyValue(_ => _.SelectedItem)
            .Skip(1)
            .Subscribe(v => _stateProvider.SelectedAtBat.Send(_selectedItem))
            .DisposeWithModel(this);
    }

    private void TrackAtBatSelected(string source)
    {
        // No telemetry when nothing is selected or the selected wrapper holds no at-bat, e.g.
        // after the selection is cleared.
        if (_selectedItem?.Model is null)
        {
            return;
        }

        GameTelemetryHelper.Track(_singleGameTelemetry, _stateProvider.Game.GetCurrentOrDefault(), "atBatSelected", "User changed selected at-bat", source);
    }
}
