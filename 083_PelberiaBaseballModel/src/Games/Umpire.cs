/*
 * An umpire entity whose first and last names are stored as empty strings when null.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Umpire : Entity
    {
        public Umpire(EntityId id, string firstName, string lastName) : base(id)
        {
            FirstName = firstName ?? String.Empty;
            LastName = lastName ?? String.Empty;
        }

        public string FirstName { get; }

        public string LastName { get; }

        /// <summary>
        /// Trim drops the joining space when a name is empty, so a missing first name gives just
        /// the last name.
        /// </summary>
        public string FullName => $"{FirstName} {LastName}".Trim();

        public OwnerInfo Owner { get; set; }

        public override string ToString() => FullName;
    }
}
