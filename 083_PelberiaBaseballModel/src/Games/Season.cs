using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Season : Entity
    {
        public Season(EntityId id, string name, League league) : base(id)
        {
            Name = name ?? String.Empty;
            League = league;
        }

        public string Name { get; }

        public League League { get; }

        public override string ToString() => Name;
    }
}
