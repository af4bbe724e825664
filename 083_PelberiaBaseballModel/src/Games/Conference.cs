/*
 * Holds a conference's name, abbreviation and owning league. The constructor throws for a blank
 * name or a null league, while the abbreviation is stored unchecked and may be null.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Conference : Entity
    {
        public Conference(EntityId id, String name, String abbreviation, League league) : base(id) {
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));
            Name = name;
            Abbreviation = abbreviation;
            League = league ?? throw new ArgumentNullException(nameof(league));
        }
        public String Name { get; }
        public String Abbreviation { get; }
        public League League { get; }
        public override String ToString() {
            return Name;
        }
    }
}
