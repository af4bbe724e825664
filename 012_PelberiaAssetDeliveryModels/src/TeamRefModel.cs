/*
 * Team reference inheriting Name and Abbr, adding FullName plus Conference and Division
 * references.
 */
namespace Pelberia.Asset.Delivery.Models
{
    public class TeamRefModel : MonikerRefModel
    {
        public string FullName { get; set; }
        public MonikerRefModel Conference { get; set; }
        public MonikerRefModel Division { get; set; }
    }
}
