/*
 * Lets users narrow shots by the play type they came out of (pick and roll, isolation or post-up)
 * and stores the choice under DerivedFromAfterPass.DerivedFrom. The Init predicate returns false
 * only when the shot's flag for the option being checked is set, and true for unlisted options.
 * The derived-from/after-pass converter later turns the selected enum values into play codes.
 */
using System.Linq;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass
{
    public class DerivedFromFilter : DataFilterValueFacetGroup<DerivedFromFilter, EnumEntity<FiltrationDerivedFrom>>
    {
        public override string Name => "Derived From";
        public DerivedFromFilter() : base(null)
        {
            Init((s, pd) =>
            {
                switch (pd.Value)
                {
                    case FiltrationDerivedFrom.PickAndRoll:
                        return !s.IsDerivedFromPickAndRoll;
                    case FiltrationDerivedFrom.Isolation:
                        return !s.IsDerivedFromIsolation;
                    case FiltrationDerivedFrom.Postup:
                        return !s.IsDerivedFromPostUp;
                    default:
                        return true;
                }
            });
        }

        public override bool IsServerFilter => false;

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
            => filtersState.DerivedFromAfterPass.DerivedFrom;
        
        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // The DerivedFromAfterPass section is dereferenced without a check and must be
            // present; only a missing DerivedFrom state is skipped.
            if (source.DerivedFromAfterPass.DerivedFrom != null)
            {
                SelectFrom(source.DerivedFromAfterPass.DerivedFrom.FiltrationItems, st => st.Value);
            }
        }
        
        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            // Replaces the whole DerivedFrom state; the parent section must already exist.
            selectionState.DerivedFromAfterPass.DerivedFrom = new DerivedFromSelectionState {
                FiltrationItems = Selected.Select(st => st.Value).ToArray()
            };
        }
    }
}
