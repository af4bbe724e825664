using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect
{
    /// <summary>
    /// Represents an at bat of the current game.
    /// </summary>
    /// <typeparam name="T">Game type.</typeparam>
    [SuppressMessage("Redundancy", "RCS1213: Remove unused member declaration.", Justification = "Might be convenient to have accessible.")]
    public sealed class QuickSelectPlayerAtBatViewModel<T> : ViewModelBase<AtBat> where T : Game
    {
        /// <summary>
        /// Backing store for <see cref="IsSelected"/>.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Backing store for <see cref="PracticeType"/>.
        /// </summary>
        private readonly PracticeSessionType? _practiceSessionType;
        
        /// <summary>
        /// State provider of the present game.
        /// </summary>
        private readonly ICommonGameStateProvider<T> _stateProvider;

        /// <summary>
        /// The telemetry service.
        /// </summary>
        private readonly ISingleGameTelemetry _singleGameTelemetry;

        /// <summary>
        /// Initializes an instance of <see cref="QuickSelectPlayerAtBatViewModel{T}"/>.
        /// </summary>
        /// <param name="stateProvider">State provider of the current game.</param>
        /// <param name="singleGameTelemetry">The telemetry service.</param>
        /// <param name="practiceSessionType">The type of practice session in which the at bat was recorded.</param>
        public QuickSelectPlayerAtBatViewModel(ICommonGameStateProvider<T> stateProvider, ISingleGameTelemetry singleGameTelemetry, PracticeSessionType? practiceSessionType)
        {
            ArgumentNullException.ThrowIfNull(stateProvider);
            ArgumentNullException.ThrowIfNull(singleGameTelemetry);

            _stateProvider = stateProvider;
            _singleGameTelemetry = singleGameTelemetry;
            _practiceSessionType = practiceSessionType;
        }

        /// <summary>
        /// Gets whether the at bat is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetIsSelected(value, notify: true);
            }
        }

        /// <summary>
        /// Handles a change of the model.
        /// </summary>
        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            // These subscriptions are tied to the current model and are released when the model
            // changes, so they are registered again for each new at bat.
            _stateProvider.SelectedAtBat
                .ListenIncludeLatest(this, selectedAtBat =>
                {
                    // The at bat is selected only while the shared selection is marked selected
                    // and refers to this same model.
                    bool isSelected = selectedAtBat != null && selectedAtBat.IsSelected && selectedAtBat.Model == Model;
                    SetIsSelected(isSelected, notify: false);
                })
                .DisposeWithModel(this);

            _stateProvider.QuickSelect.SelectedPlayerAtBat
                .ListenIncludeLatest(this, selectedAtBat =>
                {
                    // A null quick select value is ignored, so clearing that channel leaves this
                    // flag to the SelectedAtBat stream.
                    if (selectedAtBat == null)
                    {
                        return;
                    }
                    SetIsSelected(selectedAtBat == Model, notify: false);
                })
                .DisposeWithModel(this);

            // Pitcher, Batter and both hands are derived from the model's first pitch, so they
            // change whenever the model does.
            this.RaisePropertyChanged(nameof(Pitcher));
            this.RaisePropertyChanged(nameof(Batter));
            this.RaisePropertyChanged(nameof(PitcherHand));
            this.RaisePropertyChanged(nameof(BatterHand));
        }

        /// <summary>
        /// Sets the <see cref="IsSelected"/> property.
        /// </summary>
        /// <param name="value">Whether it is selected.</param>
        /// <param name="notify">Whether to notify observers.</param>
        private void SetIsSelected(bool value, bool notify)
        {
            if (_isSelected == value)
            {
                return;
            }

            _isSelected = value;
            this.RaisePropertyChanged(nameof(IsSelected));
            if (notify)
            {
                // Deselecting sends null rather than the model, which clears the player at bat
                // selection for every listener.
                _stateProvider.QuickSelect.SelectedPlayerAtBat.Send(_isSelected ? Model : null);
                // Telemetry is recorded only for user toggles, never for changes that arrive from
                // shared state.
                TrackQuickSelectAtBatToggled("playerPanel", _isSelected);
            }
        }

        /// <summary>
        /// Tracks at-bat toggle operations.
        /// </summary>
        /// <param name="source">The source of the toggle operation.</param>
        /// <param name="isSelected">Whether the at-bat is selected after the operation.</param>
        private void TrackQuickSelectAtBatToggled(string source, bool isSelected)
        {
            // Without a model there is no DisplayIndex to report, so nothing is tracked.
            if (Model is null)
            {
                return;
            }

            GameTelemetryHelper.Track(
                telemetry: _singleGameTelemetry,
                game: _stateProvider.Game.GetCurrentOrDefault(),
                "quickSelectAtBatToggled",
                "User toggled at-bat selection in quick select panel",
                FormattableString.Invariant($"{{\"source\":\"{source}\",\"isSelected\":{isSelected.ToString().ToLowerInvariant()},\"atBatIndex\":{Model.DisplayIndex}}}"));
        }

        /// <summary>
        /// Gets the first pitch of the at bat.
        /// </summary>
        private Pitch Pitch
        {
            get
            {
                return Model?.Pitches.FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets pitcher of the pitch.
        /// </summary>
        public GamePlayer Pitcher
        {
            get
            {
                return Pitch?.PitcherShift.GamePlayer;
            }
        }

        /// <summary>
        /// Gets the batter of the pitch.
        /// </summary>
        public GamePlayer Batter
        {
            get
            {
                return Pitch?.BatterShift.GamePlayer;
            }
        }

        /// <summary>
        /// Gets the pitching hand of the pitch.
        /// </summary>
        public Hand PitcherHand
        {
            get
            {
                // With no pitch, the hand falls back to the enum's default value.
                return Pitch?.PitchHand ?? default;
            }
        }

        /// <summary>
        /// Gets the batting hand of the pitch.
        /// </summary>
        public Hand BatterHand
        {
            get
            {
                return Pitch?.BatHand ?? default;
            }
        }

        /// <summary>
        /// Gets the type of practice session in which at bat was recorded.
        /// </summary>
        public PracticeSessionType? PracticeType
        {
            get
            {
                return _practiceSessionType;
            }
        }
    }
}
