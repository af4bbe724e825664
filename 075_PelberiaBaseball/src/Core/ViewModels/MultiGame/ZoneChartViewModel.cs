using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// The strike zone chart of a multi-game chart: the chart's pitches grouped by the zone cell they
/// cross, seen from the pitcher or from behind the plate.
/// </summary>
public sealed class ZoneChartViewModel : ZoneSprayGroupChartViewModel
{
    private PitchViewPoint _pitchViewPoint;

    internal ZoneChartViewModel(ZoneSprayVisualizationViewModelBase parent, IMultiEntityStateProvider chartState, IChartsSettingsService settings)
        : base(parent, settings)
    {
        HMGrid = new HMGrid { InputSettings = HMGridFactory.CreateDefaultSettings(new Rect(0, 0, 300, 300)) };
        HMGrid.WhenAnyValue(g => g.InputSettings).Subscribe(_ => UpdatePositions()).DisposeWith(this);
    }

    public HMGrid HMGrid { get; }

    public PitchViewPoint PitchViewPoint
    {
        get => _pitchViewPoint;
        set
        {
            this.RaiseAndSetIfChanged(ref _pitchViewPoint, value);
            this.RaisePropertyChanged(nameof(IsCatcherView));
        }
    }

    /// <summary>The zone is seen from behind the plate (the catcher's view) rather than from the mound.</summary>
    public bool IsCatcherView => PitchViewPoint == PitchViewPoint.Batter;

    public ZoneSprayChartPitchViewType PitchViewType => Model?.VisualSettings.PitchViewType ?? default;

    protected override bool HasPoint(IAtBatEventEx atBatEvent) => atBatEvent.HasPosition;

    protected override void PlaceEvent(IAtBatEventEx atBatEvent) =>
        atBatEvent.VisualPosition = new RelativePoint(HMGrid.FromUnitsToPixels(atBatEvent.Position), RelativeUnit.Absolute);

    protected override HMCell GetCell(IAtBatEventEx atBatEvent) => HMGrid.GetCellForPointInUnits(atBatEvent.Position);

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        this.RaisePropertyChanged(nameof(PitchViewType));
        if (Model != null)
            Model.VisualSettings.WhenAnyValue(s => s.PitchViewType)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(PitchViewType)))
                .DisposeWithModel(this);
    }
}
