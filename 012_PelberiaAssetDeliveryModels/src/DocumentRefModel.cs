/*
 * Base reference carrying a string Id and an optional unsigned Iid.
 */
namespace Pelberia.Asset.Delivery.Models
{
    public class DocumentRefModel
    {
        public string Id { get; set; }
        public uint? Iid { get; set; }
    }
}
