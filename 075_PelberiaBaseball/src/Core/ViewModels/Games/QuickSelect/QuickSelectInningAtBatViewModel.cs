/*
 * Keeps one at-bat row's selection flag in step with two shared selection streams from the game
 * state provider, and reports the user's toggles to telemetry. A user set of IsSelected pushes
 * this row's at-bat, or null, into the quick-select stream and records a telemetry event. Updates
 * arriving from either stream are applied with notify off, so they change the flag and raise
 * PropertyChanged but never send or track anything. Pitcher, batter and hands are read from the
 * at-bat's first pitch.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using ReactiveUI;
using System.Globalization;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;

public sealed class QuickSelectInningAtBatViewModel<T> : ViewModelBase<AtBat> where T : Game
{
    private bool _isSelected;
    private readonly ICommonGameStateProvider<T> _stateProvider;
    private readonly ISingleGameTelemetry _singleGameTelemetry;

    public QuickSelectInningAtBatViewModel(
        ICommonGameStateProvider<T> stateProvider,
        ISingleGameTelemetry singleGameTelemetry)
    {
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);

        _stateProvider = stateProvider;
        _singleGameTelemetry = singleGameTelemetry;
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetIsSelected(value, true);
    }

    protected override void Initialize()
    {
        base.Initialize();

        // The row counts as selected only when the selected at-bat is flagged IsSelected and wraps
        // this exact Model instance; reference equality means an equal but separate AtBat object
        // does not match.
        _stateProvider.SelectedAtBat.ListenIncludeLatest(this, selectedAtBat =>
        {
            var isSelected = selectedAtBat is { IsSelected: true } && ReferenceEquals(selectedAtBat.Model, Model);
            SetIsSelected(isSelected, false);
        }).DisposeWith(this);

        // A null value is ignored here, so clearing the quick-select stream leaves every row's
        // flag as it was; a non-null value selects the matching row and deselects the others.
        _stateProvider.QuickSelect.SelectedInningAtBat.ListenIncludeLatest(this, selectedAtBat =>
        {
            if (selectedAtBat != null)
            {
                SetIsSelected(ReferenceEquals(selectedAtBat, Model), false);
            }
        }).DisposeWith(this);
    }

    /// <summary>
    /// The early return on an unchanged value stops repeated events. The notify flag separates user
    /// changes from stream echoes; if stream updates also sent, each row would re-broadcast what it
    /// just received.
    /// </summary>
    private void SetIsSelected(bool value, bool notify)
    {
        if (_isSelected == value) return;

        _isSelected = value;
        this.RaisePropertyChanged(nameof(IsSelected));

        if (notify)
        {
            // Sending Model makes every other row compare it by reference and clear its own flag,
            // so only one row stays selected; deselecting sends null, which the other rows ignore.
            _stateProvider.QuickSelect.SelectedInningAtBat.Send(_isSelected ? Model : null);
            TrackQuickSelectAtBatToggled(_isSelected);
        }
    }

    private void TrackQuickSelectAtBatToggled(bool isSelected)
    {
        if (Model == null)
        {
            return;
        }

        // The payload is JSON built with the invariant culture, and the bool is lowered to a JSON
        // literal. Example: selecting the at-bat whose DisplayIndex is 3 gives
        // {"source":"inningPanel","isSelected":true,"atBatIndex":3}.
        _singleGameTelemetry.Track(
            _stateProvider.Game.GetCurrentOrDefault(),
            "quickSelectAtBatToggled",
            "User toggled at-bat selection in quick select panel",
            string.Create(CultureInfo.InvariantCulture, $"{{\"source\":\"inningPanel\",\"isSelected\":{isSelected.ToString().ToLowerInvariant()},\"atBatIndex\":{Model.DisplayIndex}}}"));
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // These four properties are computed from Model, so a new Model must raise each of them.
        this.RaisePropertyChanged(nameof(Pitcher));
        this.RaisePropertyChanged(nameof(Batter));
        this.RaisePropertyChanged(nameof(PitcherHand));
        this.RaisePropertyChanged(nameof(BatterHand));
    }

    /// <summary>
    /// Null when there is no Model or the at-bat has no pitches, which makes the properties below
    /// null or Right.
    /// </summary>
    private Pitch? Pitch => Model?.Pitches.FirstOrDefault();

    public GamePlayer? Pitcher => Pitch?.PitcherShift.GamePlayer;

    public GamePlayer? Batter => Pitch?.BatterShift.GamePlayer;

    public Hand PitcherHand => Pitch?.PitchHand ?? Hand.Right;

    public Hand BatterHand => Pitch?.BatHand ?? Hand.Right;
}
