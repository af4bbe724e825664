/*
 * Plain data shape for a competition, holding its numeric id, name, type, sport and age group.
 */
namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class Competition
    {
        public long CompetitionId { get; set; }
        
        public string Name { get; set; }
        
        public CompetitionType Type { get; set; }

        public string Sport { get; set; }

        public string AgeGroup { get; set; }
    }
}
