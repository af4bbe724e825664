/*
 * A stadium entity whose name is never null: a null name becomes an empty string, which ToString
 * returns.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Stadium : Entity
    {
        public Stadium(EntityId id, string name) : base(id)
        {
            Name = name ?? String.Empty;
        }

        public string Name { get; }

        public string Location { get; set; }

        public OwnerInfo Owner { get; set; }

        public override string ToString() => Name;
    }
}
