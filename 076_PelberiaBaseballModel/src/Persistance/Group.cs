/*
 * Describes a group by name, identifier, parent group identifier, user reference and creation
 * time, all as settable properties.
 */
namespace Pelberia.Baseball.Model.Persistance
{
    using System;

    public class Group
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public string ParentGroupId { get; set; }

        public UserReference User { get; set; }

        public DateTime CreatedTime { get; set; }
    }
}
