/*
 * Keeps two views of an intended-pitch-zone filter in step. One view is the individual zone facets
 * under the model's by-id filter; the other is nine grouped option facets under its by-option
 * filter, exposed as boolean choice properties. Toggling a choice selects or clears every zone
 * facet whose id is in the matching BullpenPitchZonesCalculator set. When the by-id selection
 * changes, each choice is recomputed as true only if all zones listed for it in
 * IntendedPitchZoneFilter.ZoneOptionMap are selected. A local handleEvents flag, shared by all
 * handlers wired in one OnModelChanged call, stops that recomputation from feeding back into the
 * zone facets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Pelberia.Common;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed partial class IntendedPitchZoneDataFilterViewModel : DataFilterViewModelBase
{
    /// <summary>
    /// Starts as Union; the PlayerFilterType setter raises a notification only when the value
    /// actually differs.
    /// </summary>
    private PlayerFilterType _playerFilterType = PlayerFilterType.Union;

    public IntendedPitchZoneDataFilterViewModel(IDataFilterStateProvider stateProvider, IConfigurationProvider configurationProvider)
        : base(stateProvider)
    {
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        IsBaseball = configurationProvider.IsBaseball;

        // The facet-backed properties read through Model on every access and keep no copy, so
        // bindings learn of a Model swap only from these notifications; WhenAnyValue also emits
        // the current Model once at subscription, so they are raised once here as well.
        this.WhenAnyValue(vm => vm.Model)
            .Subscribe(_ =>
            {
                this.RaisePropertiesChanged(nameof(InZoneById), 
                    nameof(ZoneFacets), 
                    nameof(OptionsFacets),
                    nameof(InZoneChoice),
                    nameof(UpZoneChoice),
                    nameof(DownZoneChoice),
                    nameof(ArmSideZoneChoice),
                    nameof(GloveSideZoneChoice),
                    nameof(UpAndArmSideZoneChoice),
                    nameof(DownAndArmSideZoneChoice),
                    nameof(UpAndGloveSideZoneChoice),
                    nameof(DownAndGloveSideZoneChoice)
                );
            });
    }

    [Reactive] public partial bool IsBaseball { get; set; }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.IntendedPitchZone;
    /// <summary>
    /// Its Selected collection is what OnModelChanged watches for changes and suppresses
    /// notifications on while choices push into zone facets.
    /// </summary>
    public IntendedPitchZoneByIdFilter InZoneById => Model.IntendedPitchZoneFilter.IntendedPitchZoneById;
    /// <summary>
    /// OnModelChanged casts every one of these to ValueFilterFacet over IntendedPitchZone, so a
    /// facet of any other type makes a choice handler throw InvalidCastException.
    /// </summary>
    private IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> ZoneFacets => Model.IntendedPitchZoneFilter.IntendedPitchZoneById.AllFacets;
    /// <summary>
    /// The choice properties read this by position: index 0 is InZone, then Up, Down, ArmSide,
    /// GloveSide, UpAndArmSide, UpAndGloveSide, DownAndArmSide, DownAndGloveSide. Fewer than nine
    /// facets makes ElementAt throw ArgumentOutOfRangeException, and a different order pairs a
    /// choice with another facet.
    /// </summary>
    private IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> OptionsFacets => Model.IntendedPitchZoneFilter.IntendedPitchZoneByOption.AllFacets;
    public PlayerFilterType PlayerFilterType
    {
        get => _playerFilterType;
        set => this.RaiseAndSetIfChanged(ref _playerFilterType, value);
    }

    /// <summary>
    /// Each choice property wraps one option facet: the getter reads its IsSelected, the setter
    /// writes it and raises a notification on every set, even an unchanged one. ElementAt
    /// re-enumerates AllFacets on each access.
    /// </summary>
    public bool InZoneChoice
    {
        get => OptionsFacets.ElementAt(0).IsSelected;
        set
        {
            OptionsFacets.ElementAt(0).IsSelected = value;
            this.RaisePropertyChanged(nameof(InZoneChoice));
        }
    }

    public bool UpZoneChoice
    {
        get => OptionsFacets.ElementAt(1).IsSelected;
        set
        {
            OptionsFacets.ElementAt(1).IsSelected = value;
            this.RaisePropertyChanged(nameof(UpZoneChoice));
        }
    }

    public bool DownZoneChoice
    {
        get => OptionsFacets.ElementAt(2).IsSelected;
        set
        {
            OptionsFacets.ElementAt(2).IsSelected = value;
            this.RaisePropertyChanged(nameof(DownZoneChoice));
        }
    }

    public bool ArmSideZoneChoice
    {
        get => OptionsFacets.ElementAt(3).IsSelected;
        set
        {
            OptionsFacets.ElementAt(3).IsSelected = value;
            this.RaisePropertyChanged(nameof(ArmSideZoneChoice));
        }
    }

    public bool GloveSideZoneChoice
    {
        get => OptionsFacets.ElementAt(4).IsSelected;
        set
        {
            OptionsFacets.ElementAt(4).IsSelected = value;
            this.RaisePropertyChanged(nameof(GloveSideZoneChoice));
        }
    }

    public bool UpAndArmSideZoneChoice
    {
        get => OptionsFacets.ElementAt(5).IsSelected;
        set
        {
            OptionsFacets.ElementAt(5).IsSelected = value;
            this.RaisePropertyChanged(nameof(UpAndArmSideZoneChoice));
        }
    }

    public bool UpAndGloveSideZoneChoice
    {
        get => OptionsFacets.ElementAt(6).IsSelected;
        set
        {
            OptionsFacets.ElementAt(6).IsSelected = value;
            this.RaisePropertyChanged(nameof(UpAndGloveSideZoneChoice));
        }
    }

    public bool DownAndArmSideZoneChoice
    {
        get => OptionsFacets.ElementAt(7).IsSelected;
        set
        {
            OptionsFacets.ElementAt(7).IsSelected = value;
            this.RaisePropertyChanged(nameof(DownAndArmSideZoneChoice));
        }
    }

    public bool DownAndGloveSideZoneChoice
    {
        get => OptionsFacets.ElementAt(8).IsSelected;
        set
        {
            OptionsFacets.ElementAt(8).IsSelected = value;
            this.RaisePropertyChanged(nameof(DownAndGloveSideZoneChoice));
        }
    }
    
    /// <summary>
    /// Runs on each model change and, after the base handling, wires fresh subscriptions for the
    /// new Model, each passed to DisposeWithModel, with a new handleEvents local per call.
    /// </summary>
    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        
        // With no Model there are no facets to wire, and reading InZoneById here would throw a
        // NullReferenceException.
        if (Model == null) return;

        // Starts false because WhenAnyValue emits each choice's current value as soon as it is
        // subscribed. If the flag were already true, those nine initial emissions would overwrite
        // the zone selection the new Model arrived with.
        var handleEvents = false;

        // Wire up the zone choice properties.
        this.WhenAnyValue(p => p.InZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                // Change notifications from Selected stay suppressed until this lambda returns,
                // covering the several zone facets that may change at once.
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                // Only facets whose Model, cast to int, is in the InZone set are touched. For
                // example, if that set holds three ids, setting InZoneChoice to true selects
                // exactly those three and leaves every other zone facet as it was.
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.InZone.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = InZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.UpZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.Up.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = UpZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.DownZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.Down.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = DownZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.ArmSideZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.ArmSideRhp.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = ArmSideZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.GloveSideZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.GloveSideRhp.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = GloveSideZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.UpAndArmSideZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.UpAndArmSideRhp.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = UpAndArmSideZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.UpAndGloveSideZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.UpAndGloveSideRhp.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = UpAndGloveSideZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.DownAndArmSideZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.DownAndArmSideRhp.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = DownAndArmSideZoneChoice);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(p => p.DownAndGloveSideZoneChoice)
            .Where(_ => handleEvents)
            .Subscribe(_ =>
            {
                using var suppression = InZoneById.Selected.SuppressChangeNotifications();
                ZoneFacets
                    .Cast<ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>>()
                    .Where(f => BullpenPitchZonesCalculator.DownAndGloveSideRhp.Contains((int)f.Model))
                    .DoNow(d => d.IsSelected = DownAndGloveSideZoneChoice);
            })
            .DisposeWithModel(this);
        
        // Reverse direction: each choice becomes true only when every zone in its ZoneOptionMap
        // entry is in Selected, and an empty entry yields true because All over an empty sequence
        // is true. Because the setters write the option facets, those facets end up mirroring the
        // zone selection.
        InZoneById.Selected.Changed
            .Subscribe(_ =>
            {
                // Clearing the flag keeps these assignments out of the zone handlers. For example,
                // with all Up zones selected plus one Down zone, DownZoneChoice becomes false; if
                // that were handled, the single Down zone the user picked would be deselected.
                handleEvents = false;
                InZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.InZone].All(x => InZoneById.Selected.Contains(x));
                UpZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.Up].All(x => InZoneById.Selected.Contains(x));
                DownZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.Down].All(x => InZoneById.Selected.Contains(x));
                ArmSideZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.ArmSide].All(x => InZoneById.Selected.Contains(x));
                GloveSideZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.GloveSide].All(x => InZoneById.Selected.Contains(x));
                UpAndArmSideZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.UpAndArmSide].All(x => InZoneById.Selected.Contains(x));
                UpAndGloveSideZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.UpAndGloveSide].All(x => InZoneById.Selected.Contains(x));
                DownAndArmSideZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.DownAndArmSide].All(x => InZoneById.Selected.Contains(x));
                DownAndGloveSideZoneChoice = IntendedPitchZoneFilter.ZoneOptionMap[IntendedPitchZoneOption.DownAndGloveSide].All(x => InZoneById.Selected.Contains(x));
                // Restored only after all nine choices are set, so user toggles made later are
                // propagated again.
                handleEvents = true;
            })
            .DisposeWithModel(this);
        // Enables the handlers only now, once every subscription exists and the initial emissions
        // have gone by.
        handleEvents = true;
    }
}
