/*
 * A team entity whose full and short names fall back on each other, so neither is ever null; Name
 * returns the short one and ToString the full one.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Team : Entity
    {
        public Team(EntityId id, string fullName, string shortName, string abbreviation, Division division = null) : base(id)
        {
            // If fullName is null, both names equal shortName. If shortName is null, both equal
            // fullName. If both are null, both are empty. Abbreviation may stay null.
            FullName = fullName ?? shortName ?? String.Empty;
            ShortName = shortName ?? FullName;
            Abbreviation = abbreviation;
            Division = division;
        }

        public string FullName { get; }

        public string ShortName { get; }

        public string Name => ShortName;

        public string Abbreviation { get; }

        public Division Division { get; }

        public OwnerInfo Owner { get; set; }

        public List<ExternalSourceId> ExternalSourceIds { get; set; } = new List<ExternalSourceId>();

        public SourceInfo SourceInfo { get; set; }

        public override string ToString() => FullName;
    }
}
