/*
 * Lets users narrow shots by the play type that followed a pass (cut, spot-up, slip, roll or pop)
 * and saves that choice under DerivedFromAfterPass.AfterPass. The Init predicate returns false
 * only when the shot's flag for the option being checked is set, and true for unlisted options.
 * Unlike DefenseFilter, it passes null as the comparer to the base and carries no DataFilterKey
 * attribute of its own.
 */
using System.Linq;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass
{
    public class AfterPassFilter : DataFilterValueFacetGroup<AfterPassFilter, EnumEntity<FiltrationAfterPass>>
    {
        public override string Name => "After Pass";
        public AfterPassFilter() : base(null)
        {
            Init((s, pd) =>
            {
                switch (pd.Value)
                {
                    case FiltrationAfterPass.Cut:
                        return !s.IsAfterPassPlayTypeCut;
                    case FiltrationAfterPass.SpotUp:
                        return !s.IsAfterPassPlayTypeSpotUp;
                    case FiltrationAfterPass.Slips:
                        return !s.IsAfterPassPlayTypeSlips;
                    case FiltrationAfterPass.Rolls:
                        return !s.IsAfterPassPlayTypeRolls;
                    case FiltrationAfterPass.Pops:
                        return !s.IsAfterPassPlayTypePops;
                    default:
                        return true;
                }
            });
        }

        public override bool IsServerFilter => false;

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
            => filtersState.DerivedFromAfterPass.AfterPass;
        
        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // Unlike DefenseFilter, DerivedFromAfterPass itself is dereferenced without a null
            // check, so the loaded state must contain that section; only a null AfterPass is
            // skipped.
            if (source.DerivedFromAfterPass.AfterPass != null)
            {
                SelectFrom(source.DerivedFromAfterPass.AfterPass.FiltrationItems, st => st.Value);
            }
        }
        
        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            selectionState.DerivedFromAfterPass.AfterPass = new AfterPassSelectionState {
                FiltrationItems = Selected.Select(st => st.Value).ToArray()
            };
        }
    }
}
