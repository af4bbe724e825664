/*
 * Immutable league record with a name and abbreviation; null inputs become empty strings, and
 * ToString returns the name.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class League : Entity
    {
        public League(EntityId id, string name, string abbreviation)
            : base(id)
        {
            Name = name ?? String.Empty;
            Abbreviation = abbreviation ?? String.Empty;
        }

        public String Name { get; }

        public String Abbreviation { get; }

        public override string ToString() => Name;
    }
}
