/*
 * Drives the in-zone filter screen, keeping a grid of per-zone facets and four grouped options (in
 * zone, one ball off, out of zone, out of zone or one ball off) in step in both directions.
 * Turning a group option on or off sets or clears its slice of zone facets, and any change to the
 * selected zones recomputes each option from whether its whole group is selected. Two commands
 * switch between the pitcher and catcher viewpoints and remap the selected zones. The bat hand is
 * derived from the model's pitches on navigation and on each new model. The per-model
 * subscriptions are rebuilt in OnModelChanged and disposed with the model.
 */
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class InZoneFilterViewModel : DataFilterViewModelBase
{
    private bool _isBaseball;
    private Hand _batHand;
    /// <summary>
    /// Starts as Pitchers, but OnModelChanged replaces it with the viewpoint stored on each new
    /// model's filter.
    /// </summary>
    private PlayerFilterType _playerFilterType = PlayerFilterType.Pitchers;

    public InZoneFilterViewModel(IDataFilterStateProvider stateProvider, IConfigurationProvider configurationProvider)
        : base(stateProvider)
    {
        if (stateProvider == null)
        {
            throw new ArgumentNullException(nameof(stateProvider));
        }
        if (configurationProvider == null)
        {
            throw new ArgumentNullException(nameof(configurationProvider));
        }

        IsBaseball = configurationProvider.IsBaseball;

        // Enabled only while the view is not already on pitchers. It writes the viewpoint to both
        // the view model and the model's filter, refreshes the filter state, then remaps the
        // selected zones.
        SwitchToPitchersViewCommandInZone = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.PlayerFilterType).Select(value => value != PlayerFilterType.Pitchers),
            () =>
            {
                PlayerFilterType = PlayerFilterType.Pitchers;
                Model.InZoneFilter.InZoneById.PlayerFilterType = PlayerFilterType.Pitchers;
                UpdateFilterState();
                ZonesReplace();
            });

        SwitchToCatchersViewCommandInZone = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.PlayerFilterType).Select(value => value != PlayerFilterType.Catchers),
            () =>
            {
                PlayerFilterType = PlayerFilterType.Catchers;
                Model.InZoneFilter.InZoneById.PlayerFilterType = PlayerFilterType.Catchers;
                UpdateFilterState();
                ZonesReplace();
            });

        // These properties all read through Model, so replacing the model raises their changes to
        // make bindings read the new filter.
        this.WhenAnyValue(vm => vm.Model).Subscribe(_ => this.RaisePropertiesChanged(
                nameof(InZoneById),
                nameof(ZoneFacets),
                nameof(OptionsFacets),
                nameof(InZoneChoice),
                nameof(OutOfZoneChoice),
                nameof(OneBallOffZoneChoice),
                nameof(OutOfZoneOneBallOffZoneChoice)
        ));
    }

    /// <summary>
    /// Works on a snapshot of the selection, so the loops see a fixed list while facets are
    /// toggled. Every selected facet is cleared before any mapped facet is set, so a target that
    /// was also an original zone is not cleared after being set. Zone values are one-based: zone 5
    /// is facet index 4.
    /// </summary>
    private void ZonesReplace()
    {
        var selectedZones = Model.InZoneFilter.InZoneById.Selected.ToList();
        foreach (var zone in selectedZones)
        {
            ((IReadOnlyList<IFilterFacet<Model.MultiGame.IMultiGameAtBatEvent>>)(InZoneById).AllFacets)[(int)zone - 1].IsSelected = false;
        }
        foreach (var zone in selectedZones)
        {
            ((IReadOnlyList<IFilterFacet<Model.MultiGame.IMultiGameAtBatEvent>>)(InZoneById).AllFacets)[(int)InZoneFilter.MapZones(zone) - 1].IsSelected = true;
        }
    }

    internal override void OnNavigated(DataFilterMenuItem menuItem)
    {
        base.OnNavigated(menuItem);

        SetBatHand();
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model == null)
        {
            return;
        }

        // Each filter keeps its own viewpoint, so a new filter's viewpoint is shown.
        PlayerFilterType = Model.InZoneFilter.InZoneById.PlayerFilterType == PlayerFilterType.Catchers ? PlayerFilterType.Catchers : PlayerFilterType.Pitchers;

        // Recomputes the bat hand each time a non-null model is set. The subscription ends with
        // the model.
        this.WhenAnyValue(vm => vm.Model).Where(w => (w != null)).Subscribe(_ => SetBatHand()).DisposeWithModel(this);

        // Gate for the four option subscriptions. WhenAnyValue emits the current value as soon as
        // it is subscribed, so with the gate closed during setup those first emissions do not
        // overwrite the zone facets. The selection handler also closes it while it writes the
        // options, so those writes are not pushed back onto the zones.
        bool handleEvents = false;

        this.WhenAnyValue(p => p.InZoneChoice).Where(x => handleEvents).Subscribe(_ =>
        {
            using (InZoneById.Selected.SuppressChangeNotifications())
            {
                // Zone facets are grouped by position: indices 0 to 8 are the in-zone slice.
                ZoneFacets.Take(9).DoNow(d => d.IsSelected = InZoneChoice);
            }
        }).DisposeWithModel(this);

        this.WhenAnyValue(p => p.OutOfZoneChoice).Where(x => handleEvents).Subscribe(_ =>
        {
            using (InZoneById.Selected.SuppressChangeNotifications())
            {
                // Skipping 9 + 16 touches every facet from index 25 onward.
                ZoneFacets.Skip(9 + 16).DoNow(d => d.IsSelected = OutOfZoneChoice);
            }
        }).DisposeWithModel(this);

        this.WhenAnyValue(p => p.OneBallOffZoneChoice).Where(x => handleEvents).Subscribe(_ =>
        {
            using (InZoneById.Selected.SuppressChangeNotifications())
            {
                // Indices 9 to 24, the sixteen facets after the in-zone slice.
                ZoneFacets.Skip(9).Take(16).DoNow(d => d.IsSelected = OneBallOffZoneChoice);
            }
        }).DisposeWithModel(this);

        this.WhenAnyValue(p => p.OutOfZoneOneBallOffZoneChoice).Where(x => handleEvents).Subscribe(_ =>
        {
            using (InZoneById.Selected.SuppressChangeNotifications())
            {
                // Indices 9 to 32, twenty-four facets starting right after the in-zone slice.
                ZoneFacets.Skip(9).Take(24).DoNow(d => d.IsSelected = OutOfZoneOneBallOffZoneChoice);
            }
        }).DisposeWithModel(this);

        // An option is true only when every zone in its ZoneOptionMap group is selected. For
        // example, picking the last of the in-zone zones turns InZoneChoice on without touching
        // the zones again.
        InZoneById.Selected.Changed.Subscribe(_ =>
        {
            handleEvents = false;
            InZoneChoice = InZoneFilter.ZoneOptionMap[InZoneOption.InZone].All(x => InZoneById.Selected.Contains(x));
            OutOfZoneChoice = InZoneFilter.ZoneOptionMap[InZoneOption.OutOfZone].All(x => InZoneById.Selected.Contains(x));
            OneBallOffZoneChoice = InZoneFilter.ZoneOptionMap[InZoneOption.OneBallOffZone].All(x => InZoneById.Selected.Contains(x));
            OutOfZoneOneBallOffZoneChoice = InZoneFilter.ZoneOptionMap[InZoneOption.OutOfZoneOneBallOffZone].All(x => InZoneById.Selected.Contains(x));
            handleEvents = true;
        }).DisposeWithModel(this);

        // Opened only after all subscriptions exist, so only later changes reach the zone facets.
        handleEvents = true;
    }


    /// <summary>
    /// Collects the distinct hands of the pitches, ignoring NA. Several distinct hands give NA, one
    /// gives that hand, and none gives Hand's default value. For example, R, R, NA gives R, and R,
    /// L gives NA.
    /// </summary>
    private void SetBatHand()
    {
        if (Model == null)
        {
            BatHand = Hand.NA;
            return;
        }
        var hands = Model.Pitches.Select(p => p.BatHand).Where(p => p != Hand.NA).Distinct();
        BatHand = hands.Count() > 1 ? Hand.NA : hands.FirstOrDefault();
    }

    public bool IsBaseball
    {
        get => _isBaseball;
        set
        {
            _isBaseball = value;
            this.RaisePropertyChanged();
        }
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.InZone;

    /// <summary>
    /// Read through the current Model on every access, so it follows model replacement.
    /// </summary>
    public InZoneByIdFilter InZoneById => Model.InZoneFilter.InZoneById;

    private IEnumerable<IFilterFacet<Model.MultiGame.IMultiGameAtBatEvent>> ZoneFacets => InZoneById.AllFacets;

    private IEnumerable<IFilterFacet<Model.MultiGame.IMultiGameAtBatEvent>> OptionsFacets => Model.InZoneFilter.InZoneByOption.AllFacets;

    public ReactiveCommand<Unit> SwitchToPitchersViewCommandInZone { get; }
    public ReactiveCommand<Unit> SwitchToCatchersViewCommandInZone { get; }

    public PlayerFilterType PlayerFilterType
    {
        get => _playerFilterType;
        set => this.RaiseAndSetIfChanged(ref _playerFilterType, value);
    }

    public Hand BatHand
    {
        get => _batHand;
        set
        {
            // Any is turned into NA, so the view sees either a single hand or NA.
            if (value == Hand.Any)
            {
                value = Hand.NA;
            }

            this.RaiseAndSetIfChanged(ref _batHand, value);
        }
    }

    /// <summary>
    /// Each option is backed by an option facet at a fixed position: 0 in zone, 1 one ball off, 2
    /// out of zone, 3 combined. This order differs from the order the properties are declared in.
    /// </summary>
    public bool InZoneChoice
    {
        get => OptionsFacets.ElementAt(0).IsSelected;
        set
        {
            OptionsFacets.ElementAt(0).IsSelected = value;
            this.RaisePropertyChanged();
        }
    }

    public bool OutOfZoneChoice
    {
        get => OptionsFacets.ElementAt(2).IsSelected;
        set
        {
            OptionsFacets.ElementAt(2).IsSelected = value;
            this.RaisePropertyChanged();
        }
    }

    public bool OneBallOffZoneChoice
    {
        get => OptionsFacets.ElementAt(1).IsSelected;
        set
        {
            OptionsFacets.ElementAt(1).IsSelected = value;
            this.RaisePropertyChanged();
        }
    }

    public bool OutOfZoneOneBallOffZoneChoice
    {
        get => OptionsFacets.ElementAt(3).IsSelected;
        set
        {
            OptionsFacets.ElementAt(3).IsSelected = value;
            this.RaisePropertyChanged();
        }
    }
}
