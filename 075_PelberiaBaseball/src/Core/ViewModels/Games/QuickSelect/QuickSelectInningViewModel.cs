using System;
using System.Reactive;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect
{
    /// <summary>
    /// Represents an inning limited to selectable traits (including minimap row selection).
    /// </summary>
    /// <typeparam name="T">Game type.</typeparam>
    public sealed class QuickSelectInningViewModel<T> : ViewModelBase<Inning> where T : Game
    {
        /// <summary>
        /// Backing store for the <see cref="IsSelected"/>.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// The state provider of the current game.
        /// </summary>
        private readonly ICommonGameStateProvider<T> _stateProvider;

        /// <summary>
        /// Initializes an instance of <see cref="QuickSelectInningViewModel{T}"/>.
        /// </summary>
        /// <param name="stateProvider">The state provider of the current game.</param>
        public QuickSelectInningViewModel(ICommonGameStateProvider<T> stateProvider)
        {
            ArgumentNullException.ThrowIfNull(stateProvider);

            _stateProvider = stateProvider;

            // The command only ever selects; deselection happens when another inning or inning
            // half is selected.
            _selectInningCommand = ReactiveCommandFactory.Create(() => SetIsSelected(true));
        }

        /// <summary>
        /// Backing field for <see cref="SelectInningCommand"/>.
        /// </summary>
        private readonly ReactiveCommand<Unit> _selectInningCommand;

        /// <summary>
        /// Gets a command that selects the inning represented by the current view model.
        /// </summary>
        public ICommand SelectInningCommand
        {
            get
            {
                return _selectInningCommand;
            }
        }

        /// <summary>
        /// Gets whether the current view model represents an inning that is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            private set
            {
                // A false assignment is ignored, so the private setter can select but never
                // deselect.
                if (!value)
                {
                    return;
                }
                SetIsSelected(value);
            }
        }

        /// <summary>
        /// Initializes a newly created instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            _stateProvider.SelectedInningHalf
                .ListenIncludeLatest(this, inningHalf =>
                {
                    // Selection follows the inning half only while that half reports IsSelected
                    // and belongs to this inning.
                    bool isSelected = inningHalf != null && inningHalf.IsSelected && inningHalf.Model.Inning == Model;
                    SetIsSelected(isSelected);
                })
                .DisposeWith(this);

            _stateProvider.QuickSelect.SelectedInning
                .Listen(this, inning =>
                {
                    // Every inning view model hears this message, so selecting one inning
                    // deselects all the others.
                    SetIsSelected(Model == inning);
                })
                .DisposeWith(this);
        }

        /// <summary>
        /// Sets the value of <see cref="IsSelected"/> and handles selection logic.
        /// </summary>
        /// <param name="value">The new value.</param>
        private void SetIsSelected(bool value)
        {
            if (_isSelected == value)
            {
                return;
            }

            _isSelected = value;
            this.RaisePropertyChanged(nameof(IsSelected));

            // Only a transition to true is broadcast; the guard above stops the resulting echo
            // through the SelectedInning listener from looping.
            if (value)
            {
                _stateProvider.QuickSelect.SelectedInning.Send(Model);
            }
        }
    }
}
