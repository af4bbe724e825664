using System;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect
{
    /// <summary>
    /// Represents a game player.
    /// </summary>
    /// <typeparam name="T">Type of Game.</typeparam>
    public sealed class QuickSelectPlayerViewModel<T> : SelectableViewModel<GamePlayer> where T : Game
    {
        /// <summary>
        /// State provider of the present game.
        /// </summary>
        private readonly ICommonGameStateProvider<T> _stateProvider;

        /// <summary>
        /// The telemetry service.
        /// </summary>
        private readonly ISingleGameTelemetry _singleGameTelemetry;

        /// <summary>
        /// Initializes an instance of <see cref="QuickSelectPlayerViewModel{T}"/>.
        /// </summary>
        /// <param name="stateProvider">State provider of the present game.</param>
        /// <param name="singleGameTelemetry">The telemetry service.</param>
        /// <param name="player">Wrapped player.</param>
        /// <param name="filterType">The filter type of the provider.</param>
        /// <param name="play">An action that plays the video.</param>
        /// <param name="hasIndent">Whether the player is in an indented section of sorted list.</param>
        internal QuickSelectPlayerViewModel(ICommonGameStateProvider<T> stateProvider, ISingleGameTelemetry singleGameTelemetry, GamePlayer player, QuickSelectFilterType filterType, Action<GamePlayer, QuickSelectFilterType> play, bool hasIndent) : base(player)
        {
            _stateProvider = stateProvider;
            Player = player;
            FilterType = filterType;
            HasIndent = hasIndent;
            _singleGameTelemetry = singleGameTelemetry;
            // The filterType captured here is the one passed in, so the video always plays with
            // this view model's filter.
            PlayVideoCommand = ReactiveCommandFactory.Create(() => play(Model, filterType));

            stateProvider.QuickSelect.SelectedPlayer
                .Listen(this, (selectedPlayer, filter) =>
                {
                    // A player can be listed under several filter types; only the entry whose
                    // player and filter both match becomes selected.
                    IsSelected = (selectedPlayer == Model && FilterType == filter);
                })
                .DisposeWith(this);

            // The description is computed once at construction and is not refreshed if the
            // player's shifts change later.
            ShiftsDescription = '(' + player.GenerateShiftsDescription() + ')';
        }

        /// <summary>
        /// Handles when <see cref="SelectableViewModel{T}.IsSelected"/> value has changed.
        /// </summary>
        protected override void OnIsSelectedChanged()
        {
            // Selecting sends the player together with its filter, while deselecting sends only
            // the player.
            if (IsSelected)
            {
                _stateProvider.QuickSelect.SelectedPlayer.Send(Model, FilterType);
            }
            else
            {
                _stateProvider.QuickSelect.DeselectedPlayer.Send(Model);
            }

            // Tracking runs on every change of IsSelected, including changes driven by the
            // SelectedPlayer listener and not only by user clicks.
            TrackTeamPlayerFilterToggled(IsSelected);
        }

        /// <summary>
        /// Gets a command that plays a video.
        /// </summary>
        public ICommand PlayVideoCommand { get; }

        /// <summary>
        /// Gets whether the player is in an indented section of the sorted list.
        /// </summary>
        public bool HasIndent { get; }

        /// <summary>
        /// The filter type of the player view model.
        /// </summary>
        public QuickSelectFilterType FilterType { get; }

        /// <summary>
        /// The shifts description of the player.
        /// </summary>
        public string ShiftsDescription { get; }

        /// <summary>
        /// The player model.
        /// </summary>
        public GamePlayer Player { get; }

        /// <summary>
        /// Tracks team player filter toggle operations.
        /// </summary>
        /// <param name="isSelected">Whether the player filter is selected after the operation.</param>
        private void TrackTeamPlayerFilterToggled(bool isSelected)
        {
            GameTelemetryHelper.Track(
                telemetry: _singleGameTelemetry,
                game: _stateProvider.Game.GetCurrentOrDefault(),
                "teamAtBatsToggled",
                "User toggled team player filter for at-bats",
                FormattableString.Invariant($"{{\"source\":\"playerRadio\",\"filterType\":\"{FilterType}\",\"playerId\":\"{Model?.Id.Id}\",\"isSelected\":{isSelected.ToString().ToLowerInvariant()}}}"));
        }
    }
}
