/*
 * Reference extended with a Name and an Abbr string.
 */
namespace Pelberia.Asset.Delivery.Models
{
    public class MonikerRefModel : DocumentRefModel
    {
        public string Name { get; set; }
        public string Abbr { get; set; }
    }
}
