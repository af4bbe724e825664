/*
 * Holds the two possession flags that PossessionFilter reads and writes. Each setter raises a
 * ReactiveUI change notification only when the value actually changes.
 */
using ReactiveUI;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Possession
{
    public class PossessionFilterFacet : SingleFilterFacet
    {
        private bool _possession;
        private bool _nonPossession;

        public bool Possession
        {
            get { return _possession; }
            set { this.RaiseAndSetIfChanged(ref _possession, value); }
        }

        public bool NonPossession
        {
            get { return _nonPossession; }
            set { this.RaiseAndSetIfChanged(ref _nonPossession, value); }
        }
    }
}
