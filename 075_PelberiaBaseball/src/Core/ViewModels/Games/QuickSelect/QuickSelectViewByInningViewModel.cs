using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect
{
    /// <summary>
    /// Represents an inning view model limited to selectable at bats.
    /// </summary>
    /// <typeparam name="T">Game type.</typeparam>
    public sealed class QuickSelectViewByInningViewModel<T> : ViewModelBase<Inning> where T : Game
    {
        /// <summary>
        /// The inning view models backing store.
        /// </summary>
        private QuickSelectInningViewModel<T>[] _inningViewModels;

        /// <summary>
        /// Inning half view models backing store.
        /// </summary>
        private QuickSelectInningHalfViewModel<T>[] _inningHalfViewModels;

        /// <summary>
        /// The state provider of the current game.
        /// </summary>
        private readonly ICommonGameStateProvider<T> _stateProvider;

        /// <summary>
        /// The telemetry service.
        /// </summary>
        private readonly ISingleGameTelemetry _singleGameTelemetry;

        /// <summary>
        /// Initializes an instance of <see cref="QuickSelectViewByInningViewModel{T}"/>.
        /// </summary>
        private QuickSelectViewByInningViewModel()
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="QuickSelectViewByInningViewModel{T}"/>.
        /// </summary>
        /// <param name="stateProvider">The state provider of the current game.</param>
        /// <param name="singleGameTelemetry">The telemetry service.</param>
        public QuickSelectViewByInningViewModel(ICommonGameStateProvider<T> stateProvider, ISingleGameTelemetry singleGameTelemetry)
        {
            ArgumentNullException.ThrowIfNull(stateProvider);
            ArgumentNullException.ThrowIfNull(singleGameTelemetry);

            _stateProvider = stateProvider;
            _singleGameTelemetry = singleGameTelemetry;

            // Skip(1) ignores the initial Model value, so inning halves are rebuilt only on real
            // assignments.
            this.WhenAnyValue(x => x.Model)
                .Skip(1)
                .Subscribe(_ =>
                {
                    RecreateInningHalfViewModels();
                    this.RaisePropertyChanged(nameof(InningHalfViewModels));
                })
                .DisposeWith(this);

            stateProvider.Game
                .ListenIncludeLatest(this, game =>
                {
                    // Model is cleared after Game is set so that the inning halves of the previous
                    // game are disposed and no inning is selected in the new game.
                    Game = game;
                    Model = null;
                    // A null game leaves InningViewModels null.
                    RecreateInningViewModels();
                    this.RaisePropertyChanged(nameof(InningViewModels));
                })
                .DisposeWith(this);

            stateProvider.QuickSelect.SelectedInning
                .Listen(this, inning =>
                {
                    // Assigning Model triggers the Model subscription above, which rebuilds the
                    // inning half view models for the chosen inning.
                    Model = inning;
                })
                .DisposeWith(this);
        }

        /// <summary>
        /// Gets the game represented by the current instance.
        /// </summary>
        public Game Game { get; private set; }

        /// <summary>
        /// Gets view models for the innings of the game.
        /// </summary>
        public IEnumerable<QuickSelectInningViewModel<T>> InningViewModels
        {
            get
            {
                return _inningViewModels;
            }
        }

        /// <summary>
        /// Gets view models for inning halves represented by the represented inning.
        /// </summary>
        public IEnumerable<QuickSelectInningHalfViewModel<T>> InningHalfViewModels
        {
            get
            {
                return _inningHalfViewModels;
            }
        }

        /// <summary>
        /// Disposes the current instance and its resources.
        /// </summary>
        /// <param name="disposing">Whether the method is called from <see cref="Dispose()"/>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both collections are owned by this instance and are disposed here along with
                // their subscriptions.
                DisposeInningViewModels();
                DisposeInningHalfViewModels();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Recreates view models of innings that are in the game.
        /// </summary>
        private QuickSelectInningViewModel<T>[] RecreateInningViewModels()
        {
            DisposeInningViewModels();

            return _inningViewModels = Game?.Innings.Select(i => new QuickSelectInningViewModel<T>(_stateProvider) { Model = i }).ToArray();
        }

        /// <summary>
        /// Recreates view models of inning halves that are in the inning.
        /// </summary>
        private QuickSelectInningHalfViewModel<T>[] RecreateInningHalfViewModels()
        {
            DisposeInningHalfViewModels();

            return _inningHalfViewModels = Model?.Halves.Select(ih => new QuickSelectInningHalfViewModel<T>(_stateProvider, _singleGameTelemetry) { Model = ih }).ToArray();
        }

        /// <summary>
        /// Disposes inning view models and sets the backing store to <see langword="null"/>.
        /// </summary>
        private void DisposeInningViewModels()
        {
            _inningViewModels.DisposeCollectionMembers();
            _inningViewModels = null;
        }

        /// <summary>
        /// Disposes inning half view models and sets the backing store to <see langword="null"/>.
        /// </summary>
        private void DisposeInningHalfViewModels()
        {
            _inningHalfViewModels.DisposeCollectionMembers();
            _inningHalfViewModels = null;
        }
    }
}
