/*
 * Lets users narrow shots by the half-court defense faced (zone, man or press) and keeps that
 * choice in the saved filter state. The predicate passed to Init returns false only when the
 * shot's flag for the option being checked is set, and true for any option not listed.
 * LoadSelection restores options from DefenseHalfCourt.Defense and TrueSaveSelectionState writes
 * them back as a plain enum array, so the two must agree on that shape.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;

namespace TelvaRia.Model.DataFilters.DefenseHalfCourt
{
    [DataFilterKey("DefenseHalfCourtDefenseFilter")]
    public class DefenseFilter : DataFilterValueFacetGroup<DefenseFilter, EnumEntity<FiltrationDefenseHalfCourt>>
    {
        public override string Name => "Defense";
        public DefenseFilter() : base(CreateModelComparer())
        {
            Init((s, pd) =>
            {
                switch (pd.Value)
                {
                    case FiltrationDefenseHalfCourt.Zone:
                        return !s.IsVsZoneZone;
                    case FiltrationDefenseHalfCourt.Man:
                        return !s.IsVsManMan;
                    case FiltrationDefenseHalfCourt.Press:
                        return !s.IsVsPressPress;
                    default:
                        return true;
                }
            });
        }

        public override bool IsServerFilter => false;

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
            => filtersState.DefenseHalfCourt?.Defense;
        
        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // The null-conditional covers both a missing DefenseHalfCourt section and a missing
            // Defense state; either case leaves the current selection untouched.
            if (source.DefenseHalfCourt?.Defense == null)
            {
                return;
            }
            
            FiltrationDefenseHalfCourt[] items = source.DefenseHalfCourt.Defense.FiltrationItems;
            SelectFrom(items, d => d.Value);
        }
        
        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            // Assumes selectionState.DefenseHalfCourt already exists; only its Defense member is
            // replaced.
            selectionState.DefenseHalfCourt.Defense = new DefenseHalfCourtFilterSelectionState
            {
                FiltrationItems = Selected.Select(d => d.Value).ToArray()
            };
        }
        
        private static IComparer<EnumEntity<FiltrationDefenseHalfCourt>> CreateModelComparer()
        {
            return EntityComparer.NewComparerForEnumEntityByValue<FiltrationDefenseHalfCourt>(false);
        }
    }
}
