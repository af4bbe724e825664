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

        /// <summary>
        /// The year the season's name starts with, or 0 when it starts with none.
        /// </summary>
        public int Year => Name.Length >= 4 && int.TryParse(Name.Substring(0, 4), out var year) ? year : 0;

        public override string ToString() => Name;
    }
}
