/*
 * Holds a division's name, abbreviation and conference; a blank name becomes "---" so ToString
 * always yields text, while the abbreviation and conference are stored unchecked.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Division : Entity
    {
        public Division(EntityId id, String name, String abbreviation, Conference conference) : base(id) {
            Name = String.IsNullOrWhiteSpace(name) ? "---" : name;
            Abbreviation = abbreviation;
            Conference = conference;
        }
        public String Name { get; }
        public String Abbreviation { get; }
        public Conference Conference { get; }
        public override String ToString() {
            return Name;
        }
    }
}
