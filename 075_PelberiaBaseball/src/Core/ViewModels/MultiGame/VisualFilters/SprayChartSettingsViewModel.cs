/*
 * Mirrors a ZoneSprayChartVisualSettings model for the spray chart, mapping PitchViewType to the
 * model's SprayViewType and ZoneSprayDisplayMode to its SprayDisplayMode. OnModelChanged loads
 * both values from the model. Subscriptions set up in Initialize write user changes back, send a
 * prior CreateCopy and the model through VisualSettingsChanged, then record telemetry and log.
 * Only Totals and Percentage are exposed as radio booleans, there is no range set of its own, and
 * no starting display mode is forced.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;

public abstract class SprayChartSettingsViewModel : ViewModelBase<ZoneSprayChartVisualSettings>
{
    /// <summary>
    /// Its VisualSettingsChanged receives each previous/current settings pair produced here.
    /// </summary>
    private readonly IMultiEntityStateProvider _state;
    private ZoneSprayChartPitchViewType _pitchViewType;
    private ZoneSprayDisplayMode _zoneSprayDisplayMode;

    protected SprayChartSettingsViewModel(IMultiEntityStateProvider state)
    {
        _state = state;
    }

    /// <summary>
    /// Both pipelines skip values while Model is null. WhenAnyValue also emits the current value at
    /// subscription, and the equality checks keep such unchanged values from being sent back.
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
                if (chartVisualSettings.SprayViewType == PitchViewType)
                    return;

                Model.SprayViewType = PitchViewType;
                _state.VisualSettingsChanged.Send(chartVisualSettings, Model);
                // Called on every accepted view type change, though the tracker may still drop it.
                TrackSprayChartViewTypeChanged(PitchViewType);

                this.LogInformation(LogAreaBaseballClient.VisualFilter, "SprayViewType {@SprayViewType} selected in the {@VisualZoneType}", Model?.SprayViewType, "SprayChart");
            });

        this.WhenAnyValue(v => v.ZoneSprayDisplayMode)
            .Where(_ => Model != null)
            .Subscribe(v =>
            {
                var chartVisualSettings = Model.CreateCopy();
                if (chartVisualSettings.SprayDisplayMode == ZoneSprayDisplayMode)
                    return;

                Model.SprayDisplayMode = ZoneSprayDisplayMode;
                _state.VisualSettingsChanged.Send(chartVisualSettings, Model);
                // Display-mode telemetry is recorded on every accepted change, with no view type
                // condition.
                TrackSprayChartDisplayChanged(ZoneSprayDisplayMode);

                this.LogInformation(LogAreaBaseballClient.VisualFilter, "SprayDisplayMode {@SprayDisplayMode} selected in the {@VisualZoneType}", 
                    Model?.SprayDisplayMode, "SprayChart");
            });
    }

    /// <summary>
    /// Loads SprayViewType and SprayDisplayMode, then raises the Is* groups by hand because each
    /// backing setter raises only its own property.
    /// </summary>
    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model != null)
        {
            PitchViewType = Model.SprayViewType;
            RaisePitchViewTypePropertiesChanged();

            ZoneSprayDisplayMode = Model.SprayDisplayMode;
            RaiseZoneSprayDisplayModePropertiesChanged();
        }
    }

    public ZoneSprayChartPitchViewType PitchViewType
    {
        get => _pitchViewType;
        set => this.RaiseAndSetIfChanged(ref _pitchViewType, value);
    }

    /// <summary>
    /// Replaces the whole value with the one flag and ignores false, so the Is* booleans act as
    /// radio buttons: with Zones set, IsType = true leaves just Type.
    /// </summary>
    void SetFlagValue(ZoneSprayChartPitchViewType flag, bool value)
    {
        if (value)
            PitchViewType = flag;
    }

    public bool IsEfficiency
    {
        // Reads true when the flag is part of the value, so a combined value from the model can
        // show several boxes as checked.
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

    /// <summary>
    /// Applies the same radio rule to the display mode: true replaces it with this one flag, and
    /// false changes nothing.
    /// </summary>
    void SetFlagValue(ZoneSprayDisplayMode flag, bool value)
    {
        if (value)
            ZoneSprayDisplayMode = flag;
    }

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

    void RaiseZoneSprayDisplayModePropertiesChanged()
    {
        this.RaisePropertyChanged(nameof(IsTotals));
        this.RaisePropertyChanged(nameof(IsPercentage));
    }

    /// <summary>
    /// Gives telemetry a concrete mode when this holds NA: the model's spray mode, or Percentage
    /// when there is no model. Example: NA here and Totals on the model yields Totals.
    /// </summary>
    private ZoneSprayDisplayMode ResolveSprayDisplayMode()
    {
        if (ZoneSprayDisplayMode == ZoneSprayDisplayMode.NA)
        {
            return Model?.SprayDisplayMode ?? ZoneSprayDisplayMode.Percentage;
        }

        return ZoneSprayDisplayMode;
    }

    /// <summary>
    /// Returns early when the chart is not a ZoneSprayChart or no data filter mode resolves.
    /// Otherwise it records one tab action whose context is the mapped display mode.
    /// </summary>
    private void TrackSprayChartDisplayChanged(ZoneSprayDisplayMode displayMode)
    {
        if (Model?.Chart is not ZoneSprayChart zoneSprayChart)
        {
            return;
        }

        var mode = MultiEntityTelemetryHelper.ResolveChartDataFilterMode(zoneSprayChart);
        if (mode == null)
        {
            return;
        }

        MultiEntityTelemetryHelper.TrackTabAction(
            mode.Value,
            "visualFilters.sprayChartChanged",
            "User changed spray chart display",
            MultiEntityTelemetryHelper.MapSprayChartDisplayMode(displayMode));
    }

    private void TrackSprayChartViewTypeChanged(ZoneSprayChartPitchViewType viewType)
    {
        // Builds the context with the pitch chart mapping, from the new view type, the resolved
        // spray mode and the model's range set.
        var actionContext = MultiEntityTelemetryHelper.MapPitchChartActionContext(
            viewType,
            ResolveSprayDisplayMode(),
            Model?.RangeSet);

        // Nothing is recorded for a blank context, for a chart that is not a ZoneSprayChart, or
        // when the data filter mode cannot be resolved.
        if (string.IsNullOrWhiteSpace(actionContext) || Model?.Chart is not ZoneSprayChart zoneSprayChart)
        {
            return;
        }

        var mode = MultiEntityTelemetryHelper.ResolveChartDataFilterMode(zoneSprayChart);
        if (mode == null)
        {
            return;
        }

        MultiEntityTelemetryHelper.TrackTabAction(
            mode.Value,
            "visualFilters.sprayChartChanged",
            "User changed spray chart display",
            actionContext);
    }
}
