/*
 * Player facet whose OnCourt and OffCourt flags are kept in step with IsSelected by Rx
 * subscriptions set up in the constructor. Once the subscriptions have run, a selected facet has
 * exactly one flag set and an unselected facet has neither. The displayed name shows the chosen
 * court state and marks defensive facets.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Common;
using TelvaRia.Model.Games;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Lineup
{
    public class LineupFilterFacet : ValueFilterFacet<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot, TelvaRia.Model.Games.Player>
    {
        private bool _onCourt;
        private bool _offCourt;

        public LineupFilterFacet(ILineupFilter parent, TelvaRia.Model.Games.Player model, IValueFilterPredicate<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot, TelvaRia.Model.Games.Player> predicate)
            : base(parent, model, predicate)
        {
            Offense = parent.Offense;
            SetupSelectionDependencies();
        }

        public override string Name
        {
            get 
            {
                // Example: a selected, off-court facet of a defensive filter shows the model text
                // followed by " Off Court - DEF". Any selected facet without OnCourt shows "Off
                // Court".
                var name = base.IsSelected
                    ? $"{base.Model} {(OnCourt ? "On Court" : "Off Court")}"
                    : base.Model.ToString();

                if (!Offense)
                {
                    name += " - DEF";
                }

                return name;
            }
        }

        public bool Offense { get; }

        public bool OnCourt
        {
            get { return _onCourt; }
            set { this.RaiseAndSetIfChanged(ref _onCourt, value); }
        }

        public bool OffCourt
        {
            get { return _offCourt; }
            set { this.RaiseAndSetIfChanged(ref _offCourt, value);  }
        }

        private void SetupSelectionDependencies()
        {
            // WhenAnyValue also sends the current value when it is subscribed, so the rules below
            // apply to the initial state as well.
            this.WhenAnyValue(vm => vm.IsSelected)
                .Subscribe(value =>
                {
                    // Deselecting clears both flags. Selecting with neither flag set defaults to
                    // on court.
                    if (!value)
                    {                        
                        OnCourt = false;
                        OffCourt = false;
                    }
                    else if(!OnCourt && !OffCourt)
                    {
                        OnCourt = true;
                        OffCourt = false;
                    }
                });

            // Only a change to true counts here. It makes the flags mutually exclusive and selects
            // the facet.
            this.WhenAnyValue(vm => vm.OnCourt).Where(v => v)
                .Subscribe(_ => 
                {
                    OffCourt = false;
                    IsSelected = true;
                });

            this.WhenAnyValue(vm => vm.OffCourt).Where(v => v)
                .Subscribe(_ => 
                {
                    OnCourt = false;
                    IsSelected = true;
                });            

            // Whenever either flag becomes false, the facet is deselected only if the other flag
            // is false too. Example: moving from on court to off court clears OnCourt while
            // OffCourt is already true, so the facet stays selected. StartWith(false) runs the
            // check once at setup.
            var onCourtFalse = this.WhenAnyValue(vm => vm.OnCourt).Where(v => !v).StartWith(false);
            var offCourtFalse = this.WhenAnyValue(vm => vm.OffCourt).Where(v => !v).StartWith(false);

            onCourtFalse.Merge(offCourtFalse)
                .Where(_ => !OnCourt && !OffCourt)
                .Subscribe(_ => IsSelected = false);            
        }
    }
}
