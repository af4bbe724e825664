/*
 * Builds a career row for one player that groups that player's season rows and keeps the row's
 * selection and expansion in step with them. When any season's IsSelected changes, the career
 * row's IsSelected is recomputed as "any season selected". When the user changes the career row's
 * own IsSelected, that value is pushed down to every season. A flag set during the first path
 * stops it from feeding back into the second. Expanding or collapsing the row shows or hides all
 * of its seasons.
 */
using Pelberia.Common.ViewModels;
namespace Pelberia.Baseball.Core.ViewModels.DataFilters.Players
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    using ReactiveUI;

    using Pelberia.Baseball.Model;
    using Pelberia.Baseball.Resources.Core;
    using Pelberia.Common;

    public class PlayerSeasonLineViewModel
        : PlayerSeasonLineViewModelBase
    {
        /// <summary>
        /// Change tracking is turned on so that ItemChanged reports property changes inside each
        /// season, not only adds and removes.
        /// </summary>
        private readonly IReadOnlyReactiveList<SeasonLineViewModel> _seasons;
        /// <summary>
        /// Backing field for IsExpanded.
        /// </summary>
        private bool _isExpanded;
        /// <summary>
        /// True only while a season-driven recomputation of IsSelected is running, so that the
        /// IsSelected observer ignores that change.
        /// </summary>
        private bool _isPressed;

        public PlayerSeasonLineViewModel(EntityId playerId, IEnumerable<SeasonLineViewModel> seasons, string player, string team)
            : base(playerId, player, Master.Career, team, false)
        {
            if (seasons == null) throw new ArgumentNullException(nameof(seasons));

            if (string.IsNullOrWhiteSpace(player))
                throw new ArgumentNullException(nameof(player));

            // The career row itself starts visible; only its seasons follow IsExpanded.
            IsVisible = true;

            _seasons = new ReactiveList<SeasonLineViewModel>(seasons)
            {
                ChangeTrackingEnabled = true
            };

            // Starting selection comes from the seasons, so a player with one preselected season
            // starts out selected.
            IsSelected = _seasons.Any(a => a.IsSelected);

            _seasons.ItemChanged
                .Where(e => e.PropertyName == nameof(SeasonLineViewModel.IsSelected))
                .Subscribe(
                    a =>
                    {
                        // Without this guard the new IsSelected would be pushed to all seasons.
                        // For example, with A and B both unselected, selecting B would set the row
                        // to true, and that would then select A as well.
                        _isPressed = true;
                        IsSelected = _seasons.Any(b => b.IsSelected);
                        _isPressed = false;
                    })
                .DisposeWith(this);

            // Skip(1) drops the value WhenAnyValue emits on subscription, so building the row does
            // not overwrite each season's own selection.
            this.WhenAnyValue(vm => vm.IsSelected)
                .Skip(1)
                .Where(w => !_isPressed)
                .Subscribe(
                    v =>
                    {
                        SetSelectSeasons(v);
                    })
                .DisposeWith(this);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;

                    // The seasons are shown only while the row is expanded. Setting the same value
                    // again does nothing.
                    foreach (var season in _seasons)
                    {
                        season.IsVisible = value;
                    }

                    this.RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }

        internal void SetSelectSeasons(bool isSelected)
        {
            _seasons.DoNow(d => d.IsSelected = isSelected);
        }

        internal IList<SeasonLineViewModel> GetSelectedSeasons()
        {
            return _seasons.Where(w => w.IsSelected).ToList();
        }

        internal IList<SeasonLineViewModel> GetSeasons()
        {
            return _seasons.ToList();
        }

        /// <summary>
        /// Matches by Contains on the season list, so only seasons passed to this row's constructor
        /// count.
        /// </summary>
        internal bool IsParentOf(PlayerSeasonLineViewModelBase season)
        {
            return _seasons.Contains<PlayerSeasonLineViewModelBase>(season);
        }
    }

    /// <summary>
    /// Shared base for career and season rows. It requires a non-blank season label and team name.
    /// </summary>
    public abstract class PlayerSeasonLineViewModelBase : SelectableViewModel
    {
        private bool _isVisible;

        protected PlayerSeasonLineViewModelBase(EntityId playerId, string player, string season, string team, bool skipPlayer)
        {
            if (string.IsNullOrWhiteSpace(season)) throw new ArgumentNullException(nameof(season));
            if (string.IsNullOrWhiteSpace(team)) throw new ArgumentNullException(nameof(team));
            
            this.PlayerId = playerId;
            this.PlayerName = player;
            // With skipPlayer set, the displayed Player is empty and IsPlayer becomes false, while
            // PlayerName still holds the name.
            this.Player = skipPlayer ? "" : player;
            this.Season = season;
            this.Team = team;
        }
        
        public EntityId PlayerId { get; }

        public string Player { get; }

        public string Season { get; }

        public string Team { get; }

        public string PlayerName { get; }

        public bool IsVisible
        {
            get => this._isVisible;
            set => this.RaiseAndSetIfChanged(ref this._isVisible, value);
        }

        public bool IsPlayer => !string.IsNullOrWhiteSpace(Player);
    }
}
