/*
 * Names a competition entity; a null name is stored as an empty string, so ToString never returns
 * null.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Competition : Entity
    {
        public Competition(EntityId id, String name) : base(id) {
            Name = name ?? String.Empty;
        }
        public String Name { get; }
        public override String ToString() {
            return Name;
        }
    }
}
