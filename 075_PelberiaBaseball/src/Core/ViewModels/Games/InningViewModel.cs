/*
 * Wraps one inning so that its top and bottom halves can be selected on their own. OnModelChanged
 * builds a selectable wrapper for each half and turns changes in either one into property-change
 * notifications for IsTopSelected or IsBottomSelected. GameInningsViewModel listens for those two
 * names to keep its all-selected checkboxes in step. A toggle through either property also sends
 * the changed half to the shared SelectedInningHalf and records telemetry.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;

using DynamicData;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using LanvaLix;

using System.Reactive;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed partial class InningViewModel<T> : ViewModelBase<Inning> where T : Game
{
    private readonly ICommonGameStateProvider<T> _stateProvider;
    private readonly ISingleGameTelemetry _singleGameTelemetry;

    internal InningViewModel(ICommonGameStateProvider<T> stateProvider, ISingleGameTelemetry singleGameTelemetry, Inning model)
    {
        _stateProvider = stateProvider;
        _singleGameTelemetry = singleGameTelemetry;
        Model = model;
    }

    /// <summary>
    /// Each new Model gets fresh wrappers, and DisposeWithModel ties their subscriptions to that
    /// model.
    /// </summary>
    protected override void OnModelChanged()
    {
        Top = new SelectableModel<InningHalf>(Model.Top);
        Bottom = new SelectableModel<InningHalf>(Model.Bottom);

        // Selection set straight on Top or Bottom, as GameInningsViewModel does with DoNow, still
        // raises IsTopSelected or IsBottomSelected, so listeners that filter on those names see
        // it.
        Top.Subscribe(_ => this.RaisePropertyChanged(nameof(IsTopSelected))).DisposeWithModel(this);
        Bottom.Subscribe(_ => this.RaisePropertyChanged(nameof(IsBottomSelected))).DisposeWithModel(this);
    }

    [Reactive]
    public partial ISelectableModel<InningHalf> Top { get; set; } = default!;

    [Reactive]
    public partial ISelectableModel<InningHalf> Bottom { get; set; } = default!;

    public bool IsTopSelected
    {
        get => Top.IsSelected;
        set
        {
            // Setting the current value again sends nothing and records no telemetry.
            if (Top.IsSelected != value)
            {
                Top.IsSelected = value;
                NotifyInningHalfSelectionChanged(Top, value);
            }
        }
    }

    public bool IsBottomSelected
    {
        get => Bottom.IsSelected;
        set
        {
            if (Bottom.IsSelected != value)
            {
                Bottom.IsSelected = value;
                NotifyInningHalfSelectionChanged(Bottom, value);
            }
        }
    }

    private void NotifyInningHalfSelectionChanged(ISelectableModel<InningHalf> changed, bool isSelected)
    {
        _stateProvider.SelectedInningHalf.Send(changed);
        // Top is matched by reference, so any other half is labelled "B". For example, deselecting
        // the bottom of an inning whose DisplayIndex is 3 records "hide B3", and the invariant
        // culture keeps the number format fixed.
        var label = (changed == Top) ? "T" : "B";
        _singleGameTelemetry.Track(
            _stateProvider.Game.GetCurrentOrDefault(),
            "quickSelectAtBatToggled",
            "User toggled inning half in score section",
            string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{(isSelected ? "show" : "hide")} {label}{Model.DisplayIndex}"));
    }
}
