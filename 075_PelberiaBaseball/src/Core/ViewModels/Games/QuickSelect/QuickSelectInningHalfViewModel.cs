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
    /// Represents inning half limited to selectable at bats.
    /// </summary>
    /// <typeparam name="T">Game type.</typeparam>
    public sealed class QuickSelectInningHalfViewModel<T> : ViewModelBase<InningHalf> where T : Game
    {

        /// <summary>
        /// Backing store for the selected at bat.
        /// </summary>
        private QuickSelectInningAtBatViewModel<T> _selectedAtBat;

        /// <summary>
        /// Backing store for the at bat view models collection.
        /// </summary>
        private QuickSelectInningAtBatViewModel<T>[] _atBatViewModels;

        /// <summary>
        /// The state provider of the current game.
        /// </summary>
        private readonly ICommonGameStateProvider<T> _stateProvider;
        
        /// <summary>
        /// The telemetry service.
        /// </summary>
        private readonly ISingleGameTelemetry _singleGameTelemetry;

        /// <summary>
        /// Initializes an instance of <see cref="QuickSelectInningHalfViewModel{T}"/>.
        /// </summary>
        /// <param name="stateProvider">The state provider of the current game.</param>
        /// <param name="singleGameTelemetry">The telemetry service.</param>
        public QuickSelectInningHalfViewModel(ICommonGameStateProvider<T> stateProvider, ISingleGameTelemetry singleGameTelemetry)
        {
            ArgumentNullException.ThrowIfNull(stateProvider);
            ArgumentNullException.ThrowIfNull(singleGameTelemetry);

            _stateProvider = stateProvider;
            _singleGameTelemetry = singleGameTelemetry;

            // Skip(1) drops the value WhenAnyValue emits on subscription, so the at bat view
            // models are built only when Model is actually assigned, not for the initial null.
            this.WhenAnyValue(x => x.Model)
                .Skip(1)
                .Subscribe(_ =>
                {
                    // Recreating disposes the previous at bat view models first, so their
                    // subscriptions never outlive a model change.
                    var previousSelectedModel = _selectedAtBat?.Model;
                    RecreateAtBatViewModels();
                    this.RaisePropertyChanged(nameof(AtBatViewModels));
                    SetSelectedAtBat(_atBatViewModels?.FirstOrDefault(x => x.Model == previousSelectedModel), notify: false);
                })
                .DisposeWith(this);
        }

        /// <summary>
        /// Gets the selected at bat.
        /// </summary>
        public QuickSelectInningAtBatViewModel<T> SelectedAtBat
        {
            get
            {
                return _selectedAtBat;
            }
            set
            {
                SetSelectedAtBat(value, notify: true);
            }
        }

        /// <summary>
        /// Gets the at bat view models of the current inning half.
        /// </summary>
        public IEnumerable<QuickSelectInningAtBatViewModel<T>> AtBatViewModels
        {
            get
            {
                return _atBatViewModels;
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
                DisposeAtBatViewModels();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes a newly created instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // ListenIncludeLatest also delivers the current selection at subscription time, so an
            // at bat already selected in the game shows as selected here.
            _stateProvider.SelectedAtBat
                .ListenIncludeLatest(this, selectedAtBat =>
                {
                    // _atBatViewModels is null until Model has been set; Initialize therefore
                    // relies on Model being assigned before it runs, otherwise FirstOrDefault
                    // throws on a null source.
                    QuickSelectInningAtBatViewModel<T> value = _atBatViewModels.FirstOrDefault(x => x.Model == selectedAtBat.GetModelOrDefault());
                    // notify is false because this value came from shared state; sending it back
                    // would echo the selection into the quick select channel.
                    SetSelectedAtBat(value, notify: false);
                })
                .DisposeWith(this);

            // Listen, unlike ListenIncludeLatest, reacts only to later quick select changes, not
            // to a value already present.
            _stateProvider.QuickSelect.SelectedInningAtBat
                .Listen(this, selectedAtBat =>
                {
                    // An at bat from another inning half matches nothing and yields null, which
                    // clears the selection here.
                    QuickSelectInningAtBatViewModel<T> value = _atBatViewModels.FirstOrDefault(x => x.Model == selectedAtBat);
                    SetSelectedAtBat(value, notify: false);
                })
                .DisposeWith(this);
        }

        /// <summary>
        /// Sets the value of <see cref="SelectedAtBat"/>.
        /// </summary>
        /// <param name="value">The selected at bat.</param>
        /// <param name="notify">Whether to notify about change.</param>
        private void SetSelectedAtBat(QuickSelectInningAtBatViewModel<T> value, bool notify)
        {
            // The equality guard stops repeated values from raising PropertyChanged and, when
            // notify is true, from sending the same at bat again.
            if (_selectedAtBat == value)
            {
                return;
            }

            _selectedAtBat = value;
            this.RaisePropertyChanged(nameof(SelectedAtBat));
            if (notify)
            {
                // Only user-driven changes through the SelectedAtBat setter reach shared state; a
                // null selection sends a null model.
                _stateProvider.QuickSelect.SelectedInningAtBat.Send(value?.Model);
            }
        }

        /// <summary>
        /// Recreates view models of at bats that are in the inning half.
        /// </summary>
        private QuickSelectInningAtBatViewModel<T>[] RecreateAtBatViewModels()
        {
            DisposeAtBatViewModels();

            // When Model is null the array stays null, so AtBatViewModels is null rather than
            // empty.
            return _atBatViewModels = Model?.AtBats.Select(atBat => new QuickSelectInningAtBatViewModel<T>(_stateProvider, _singleGameTelemetry) { Model = atBat }).ToArray();
        }

        /// <summary>
        /// Disposes at bat view models and sets the backing store to <see langword="null"/>.
        /// </summary>
        private void DisposeAtBatViewModels()
        {
            _atBatViewModels.DisposeCollectionMembers();
            _atBatViewModels = null;
        }
    }
}
