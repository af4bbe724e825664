/*
 * Holds an entity's string Id, numeric Iid and owner reference.
 */
namespace Pelberia.Baseball.DataContracts
{
    public class ApiEntity : IApiEntity, IDocument
    {
        public string Id { get; set; }

        public uint Iid { get; set; }

        public OwnerRef Owner { get; set; }
    }
}
