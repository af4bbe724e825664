/*
 * Filter entry naming one defensive player by string id and display name.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class DefensivePlayerFilterEntity : SynergyDataFilterEntity
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public DefensivePlayerFilterEntity() { }
    }

}
