/*
 * Base for groups of wrapped pitches. It holds the pitch list, a filtered view of its visible
 * members, and counts of visible and disabled pitches that views bind to. The counts and the
 * IsVisible and IsDisabled flags are refreshed only when StateChanged is called, which
 * re-evaluates the filtered view first. Overall totals are set from outside, and the group also
 * serves as an observable of its own selection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.UIModel
{
    public abstract class PitchGroupBase<TPitch> : ReactiveObject, ISelectableModel, IObservable<bool> where TPitch : IAtBatEventWrapperBase
    {
        private IObservable<bool> _selectedObservable;
        public PitchGroupBase()
        {
            // Emits each new IsSelected value after a change; Subscribe hands observers this
            // stream.
            _selectedObservable = this.ObservableForProperty(x => x.IsSelected, x => x);
            // Filtered view of Pitches that keeps only items whose IsVisible is true at the time
            // the filter runs.
            _visiblePitches = Pitches.CreateDerivedCollection(p => p, p => p.IsVisible);
        }

        public ReactiveList<TPitch> Pitches { get; } = new ReactiveList<TPitch>();


        #region IsVisible

        public bool IsVisible => VisiblePitchesCount > 0;
        #endregion
        #region IsDisabled
        /// <summary>
        /// An empty group counts as disabled too, since 0 equals 0.
        /// </summary>
        public bool IsDisabled => DisabledPitchesCount == VisiblePitchesCount;
        #endregion

        #region VisiblePitches
        public IEnumerable<TPitch> VisiblePitches => _visiblePitches;
        #endregion

        #region VisiblePitchesCount

        private int _visiblePitchesCount;

        public int VisiblePitchesCount
        {
            get { return _visiblePitchesCount; }
            private set
            {
                if (_visiblePitchesCount != value)
                {
                    this.RaiseAndSetIfChanged(ref _visiblePitchesCount, value);
                }
            }
        }
        #endregion
        #region DisabledPitchesCount

        private int _disabledPitchesCount;
        private readonly IReactiveDerivedList<TPitch> _visiblePitches;

        public int DisabledPitchesCount
        {
            get { return _disabledPitchesCount; }
            private set
            {
                if (_disabledPitchesCount != value)
                {
                    this.RaiseAndSetIfChanged(ref _disabledPitchesCount, value);
                }
            }
        }
        #endregion
        #region TotalPitchesCount
        private int _totalPitchesCount = 0;

       

        public int TotalPitchesCount
        {
            get { return _totalPitchesCount; }
            set { this.RaiseAndSetIfChanged(ref _totalPitchesCount, value); }
        }
        #endregion
        #region TotalDisabledPitchesCount
        private int _totalDisabledPitchesCount = 0;

        public int TotalDisabledPitchesCount
        {
            get { return _totalDisabledPitchesCount; }
            set { this.RaiseAndSetIfChanged(ref _totalDisabledPitchesCount, value); }
        }
        #endregion

        #region DisplayText

        private string _displayText;
        public string DisplayText
        {
            get { return _displayText; }
            set { this.RaiseAndSetIfChanged(ref _displayText, value); }
        }
        #endregion
        #region IsSelected

        private bool _isSelected = false;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value); }
        }
        #endregion

        public IDisposable Subscribe(IObserver<bool> observer) => _selectedObservable.Subscribe(observer);
        public virtual void StateChanged()
        {
            var status1 = VisiblePitchesCount;
            var status2 = DisabledPitchesCount;

            // Reset re-runs the visibility filter so pitches whose IsVisible changed in place are
            // picked up; the counts below read this view, so Reset must come first.
            _visiblePitches.Reset();

            VisiblePitchesCount = VisiblePitches.Count();
            // Disabled pitches are counted only among visible ones.
            DisabledPitchesCount = VisiblePitches.Where(p => p.IsDisabled).Count();

            // IsVisible and IsDisabled are computed properties, so their notifications are raised
            // by hand by comparing against the counts saved before the refresh.
            if (status1 != VisiblePitchesCount)
                this.RaisePropertyChanged(nameof(IsVisible));

            if (status1 != VisiblePitchesCount || status2 != DisabledPitchesCount)
                this.RaisePropertyChanged(nameof(IsDisabled));
        }
    }
}
