/*
 * Names a country; Id is assigned after the base constructor runs, and Name stays settable and may
 * be null.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public class Country : Entity
    {
        public String Name { get; set; }
        public Country(EntityId id, String name) {
            Id = id;
            Name = name;
        }
        public override String ToString() {
            return Name;
        }
    }
}
