/*
 * Filter entry naming one game by string id and display name.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class GameFilterEntity : SynergyDataFilterEntity
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public GameFilterEntity() { }
    }

}
