/*
 * Mirrors a ZoneSprayChartVisualSettings model for the pitch chart. OnModelChanged loads the
 * model's view type, strike-zone display mode and range set into this view model, and user edits
 * flow back the other way. Initialize subscribes to PitchViewType and ZoneSprayDisplayMode. Each
 * subscription first takes a CreateCopy of the model, then writes the new value, sends the copy
 * and the model through the state's VisualSettingsChanged, records telemetry and logs. RangeSet
 * does the same work inside its own setter. The boolean Is* properties act as radio buttons over
 * the two enum values, and the brush, type and range set lists are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;

public abstract class PitchChartSettingsViewModel : ViewModelBase<ZoneSprayChartVisualSettings>
{
    /// <summary>
    /// Its VisualSettingsChanged receives each previous/current settings pair produced here.
    /// </summary>
    private readonly IMultiEntityStateProvider _state;
    /// <summary>
    /// Supplies the range set list and the last fallback range set.
    /// </summary>
    private readonly IChartsSettingsService _chartSettings;
    private ZoneSprayChartPitchViewType _pitchViewType;
    private ZoneSprayDisplayMode _zoneSprayDisplayMode;
    /// <summary>
    /// Null until OnModelChanged assigns one; while it is null, view type telemetry falls back to
    /// Model.RangeSet.
    /// </summary>
    private RangeSet? _rangeSet;

    protected PitchChartSettingsViewModel(IMultiEntityStateProvider state, IChartsSettingsService chartSettings)
    {
        _state = state;
        _chartSettings = chartSettings;

        Efficiencies = chartSettings.PitchChartBrushSet.Brushes;
        // Holds every defined PitchType value, taken from the enum rather than from the service.
        Types = Enum.GetValues(typeof(PitchType)).Cast<PitchType>().ToArray();
        RangeSets = chartSettings.PitchChartRangeSets;
    }

    /// <summary>
    /// Both pipelines skip values while Model is null, and WhenAnyValue also emits the current
    /// value on subscribe, so the equality checks below keep unchanged values from being written
    /// and sent.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        this.WhenAnyValue(v => v.PitchViewType)
            .Where(_ => Model != null)
            .Subscribe(v =>
            {
                // Taken before Model is written, and sent as the previous settings.
                var chartVisualSettings = Model.CreateCopy();
                // When chartVisualSettings already holds this view type, nothing is written, sent
                // or tracked, for example right after OnModelChanged loaded Zones from a model
                // that holds Zones.
                if (chartVisualSettings.PitchViewType == PitchViewType)
                    return;

                Model.PitchViewType = PitchViewType;
                _state.VisualSettingsChanged.Send(chartVisualSettings, Model);
                // The context combines the new view type, the resolved display mode and RangeSet,
                // or the model's range set while RangeSet is still null.
                TrackPitchChartChanged(MultiEntityTelemetryHelper.MapPitchChartActionContext(PitchViewType, ResolveStrikeZoneDisplayMode(), RangeSet ?? Model.RangeSet));

                this.LogInformation(LogAreaBaseballClient.VisualFilter, "PitchViewType {@PitchViewType} selected in the {@VisualZoneType}", Model?.PitchViewType, "PitchChart");
            });

        this.WhenAnyValue(v => v.ZoneSprayDisplayMode)
            .Where(_ => Model != null)
            .Subscribe(v =>
            {
                var chartVisualSettings = Model.CreateCopy();
                if (chartVisualSettings.StrikeZoneDisplayMode == ZoneSprayDisplayMode)
                    return;

                Model.StrikeZoneDisplayMode = ZoneSprayDisplayMode;
                _state.VisualSettingsChanged.Send(chartVisualSettings, Model);
                // Display-mode telemetry is recorded only while the view type includes Zones; the
                // model is updated and sent either way.
                if (PitchViewType.HasFlag(ZoneSprayChartPitchViewType.Zones))
                {
                    TrackPitchChartChanged(MultiEntityTelemetryHelper.MapZonesDisplayModeContext(ZoneSprayDisplayMode));
                }

                this.LogInformation(LogAreaBaseballClient.VisualFilter, "StrikeZoneDisplayMode {@StrikeZoneDisplayMode} selected in the {@VisualZoneType}", 
                    Model?.StrikeZoneDisplayMode, "PitchChart");
            });

        // Sets the starting display mode through the radio setter after the subscriptions exist,
        // so a loaded model with a different mode gets Totals written and sent.
        IsTotals = true;
    }

    /// <summary>
    /// The backing setters raise only their own property, so the Is* groups are raised by hand
    /// after each load.
    /// </summary>
    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model != null)
        {
            PitchViewType = Model.PitchViewType;
            RaisePitchViewTypePropertiesChanged();

            ZoneSprayDisplayMode = Model.StrikeZoneDisplayMode;
            RaiseZoneSprayDisplayModePropertiesChanged();

            // Uses the model's range set; if it has none, keeps the one already chosen, then the
            // service default. This goes through the setter, so it may send a
            // change.
            RangeSet = Model.RangeSet ?? RangeSet ?? _chartSettings.PitchChartRangeSet;
        }
    }

    public ZoneSprayChartPitchViewType PitchViewType
    {
        get => _pitchViewType;
        set => this.RaiseAndSetIfChanged(ref _pitchViewType, value);
    }

    /// <summary>
    /// Replaces the whole value with the one flag and ignores false: with Efficiency|Zones set,
    /// IsType = true leaves just Type, and IsZones = false changes nothing.
    /// </summary>
    void SetFlagValue(ZoneSprayChartPitchViewType flag, bool value)
    {
        if (value)
            PitchViewType = flag;
    }

    public bool IsEfficiency
    {
        // Reads true whenever the flag is part of the value, so a combined value loaded from the
        // model can show several boxes as checked.
        get => _pitchViewType.HasFlag(ZoneSprayChartPitchViewType.Efficiency);
        set
        {
            SetFlagValue(ZoneSprayChartPitchViewType.Efficiency, value);
            // Raises all three so that the previously checked sibling refreshes.
            RaisePitchViewTypePropertiesChanged();
        }
    }

    public bool IsType
    {
        get => _pitchViewType.HasFlag(ZoneSprayChartPitchViewType.Type);
        set
        {
            SetFlagValue(ZoneSprayChartPitchViewType.Type, value);
            RaisePitchViewTypePropertiesChanged();
        }
    }

    public bool IsZones
    {
        get => _pitchViewType.HasFlag(ZoneSprayChartPitchViewType.Zones);
        set
        {
            SetFlagValue(ZoneSprayChartPitchViewType.Zones, value);
            RaisePitchViewTypePropertiesChanged();
        }
    }

    void RaisePitchViewTypePropertiesChanged()
    {
        this.RaisePropertyChanged(nameof(IsEfficiency));
        this.RaisePropertyChanged(nameof(IsType));
        this.RaisePropertyChanged(nameof(IsZones));
    }


    public ZoneSprayDisplayMode ZoneSprayDisplayMode
    {
        get => _zoneSprayDisplayMode;
        set => this.RaiseAndSetIfChanged(ref _zoneSprayDisplayMode, value);
    }

    void SetFlagValue(ZoneSprayDisplayMode flag, bool value)
    {
        if (value)
            ZoneSprayDisplayMode = flag;
    }

    /// <summary>
    /// IsTotals through IsOPS each map one ZoneSprayDisplayMode flag and follow the same radio
    /// rule.
    /// </summary>
    public bool IsTotals
    {
        get => _zoneSprayDisplayMode.HasFlag(ZoneSprayDisplayMode.Totals);
        set
        {
            SetFlagValue(ZoneSprayDisplayMode.Totals, value);
            RaiseZoneSprayDisplayModePropertiesChanged();
        }
    }

    public bool IsPercentage
    {
        get => _zoneSprayDisplayMode.HasFlag(ZoneSprayDisplayMode.Percentage);
        set
        {
            SetFlagValue(ZoneSprayDisplayMode.Percentage, value);
            RaiseZoneSprayDisplayModePropertiesChanged();
        }
    }

    public bool IsAVG
    {
        get => _zoneSprayDisplayMode.HasFlag(ZoneSprayDisplayMode.AVG);
        set
        {
            SetFlagValue(ZoneSprayDisplayMode.AVG, value);
            RaiseZoneSprayDisplayModePropertiesChanged();
        }
    }

    public bool IsOBP
    {
        get => _zoneSprayDisplayMode.HasFlag(ZoneSprayDisplayMode.OBP);
        set
        {
            SetFlagValue(ZoneSprayDisplayMode.OBP, value);
            RaiseZoneSprayDisplayModePropertiesChanged();
        }
    }

    public bool IsSLG
    {
        get => _zoneSprayDisplayMode.HasFlag(ZoneSprayDisplayMode.SLG);
        set
        {
            SetFlagValue(ZoneSprayDisplayMode.SLG, value);
            RaiseZoneSprayDisplayModePropertiesChanged();
        }
    }

    public bool IsOPS
    {
        get => _zoneSprayDisplayMode.HasFlag(ZoneSprayDisplayMode.OPS);
        set
        {
            SetFlagValue(ZoneSprayDisplayMode.OPS, value);
            RaiseZoneSprayDisplayModePropertiesChanged();
        }
    }

    void RaiseZoneSprayDisplayModePropertiesChanged()
    {
        this.RaisePropertyChanged(nameof(IsTotals));
        this.RaisePropertyChanged(nameof(IsPercentage));
        this.RaisePropertyChanged(nameof(IsAVG));
        this.RaisePropertyChanged(nameof(IsOBP));
        this.RaisePropertyChanged(nameof(IsSLG));
        this.RaisePropertyChanged(nameof(IsOPS));
    }


    public IEnumerable<IBrush> Efficiencies { get; }

    public IEnumerable<PitchType> Types { get; }

    public IEnumerable<RangeSet> RangeSets { get; private set; }

    /// <summary>
    /// No subscription watches this property, so the setter writes to Model.Chart.VisualSettings
    /// and sends the change itself.
    /// </summary>
    public RangeSet? RangeSet
    {
        get => _rangeSet;
        set
        {
            // A value that is equal by != does nothing, while null is accepted and stored.
            if (_rangeSet != value)
            {
                var newModel = Model.CreateCopy();
                _rangeSet = value;
                Model.Chart.VisualSettings.RangeSet = _rangeSet;

                _state.VisualSettingsChanged.Send(newModel, Model.Chart.VisualSettings);
                // Range telemetry is recorded only while the view type includes Efficiency.
                if (PitchViewType.HasFlag(ZoneSprayChartPitchViewType.Efficiency))
                {
                    TrackPitchChartChanged(MultiEntityTelemetryHelper.MapEfficiencyRangeContext(_rangeSet));
                }

                this.LogInformation(LogAreaBaseballClient.VisualFilter, "RangeSet {@VisualSettingsRangeSet} selected in the {@VisualZoneType}", Model?.Chart?.VisualSettings?.RangeSet?.Name, "PitchChart"); 
            }
        }
    }

    /// <summary>
    /// Gives telemetry a concrete mode when this holds NA: the model's mode, or Totals when there
    /// is no model. Example: NA here and Percentage on the model yields Percentage.
    /// </summary>
    private ZoneSprayDisplayMode ResolveStrikeZoneDisplayMode()
    {
        if (ZoneSprayDisplayMode == ZoneSprayDisplayMode.NA)
        {
            return Model?.StrikeZoneDisplayMode ?? ZoneSprayDisplayMode.Totals;
        }

        return ZoneSprayDisplayMode;
    }

    /// <summary>
    /// Records one tab action under a fixed event name. Returns early on a blank context, on a
    /// chart that is not a ZoneSprayChart, or when no data filter mode can be resolved.
    /// </summary>
    private void TrackPitchChartChanged(string? actionContext)
    {
        if (string.IsNullOrWhiteSpace(actionContext) || Model?.Chart is not ZoneSprayChart zoneSprayChart)
        {
            return;
        }

        var mode = MultiEntityTelemetryHelper.ResolveChartDataFilterMode(zoneSprayChart);
        if (mode == null)
        {
            return;
        }

        MultiEntityTelemetryHelper.TrackTabAction(mode.Value, "visualFilters.pitchChartChanged", "User changed pitch chart display", actionContext);
    }
}
