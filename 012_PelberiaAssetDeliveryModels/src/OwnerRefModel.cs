/*
 * Owner reference nesting a Team reference limited to Id and Iid.
 */
namespace Pelberia.Asset.Delivery.Models
{
    public class OwnerRefModel : DocumentRefModel
    {
        public DocumentRefModel Team { get; set; }
    }
}
