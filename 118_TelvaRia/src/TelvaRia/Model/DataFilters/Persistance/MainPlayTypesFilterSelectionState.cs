/*
 * Saved selection of main play-type items, held inside the play-types drive-directions container.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class MainPlayTypesFilterSelectionState : ISelectionState
    {
        public TelvaRia.Model.DataFilters.PlayTypes.FiltrationPlayType[] FiltrationItems { get; set; }
    }
}
