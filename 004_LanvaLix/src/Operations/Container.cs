/*
 * Base entity for named containers that can be enabled and nested under a parent; the KnownType
 * attributes let DataContractSerializer accept the six listed subtypes wherever a Container is
 * declared.
 */
namespace LanvaLix.Operations
{
    using System.Runtime.Serialization;
    using Containers;

    [KnownType(typeof(DataCenter))]
    [KnownType(typeof(Server))]
    [KnownType(typeof(Node))]
    [KnownType(typeof(JobHandler))]
    [KnownType(typeof(StbDevice))]
    [KnownType(typeof(Service))]
    public class Container : ApiEntity
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Active { get; set; }

        public DocumentRef Parent { get; set; }
    }
}
