/*
 * Represents an application user whose username and team are fixed at construction, while name,
 * password, role and admin fields stay settable. Scopes starts empty.
 */
using System;
using System.Collections.Generic;

namespace TelvaRia.Model
{
    public sealed class User : Entity
    {
        public User(EntityId userId, string username, EntityId teamId)
            : base(userId)
        {
            // Whitespace-only names are rejected too, still as ArgumentNullException.
            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentNullException(nameof(username));
            }

            Username = username;
            TeamId = teamId;
        }


        public string Username { get; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// With both names null this yields a single space, which ToString also returns.
        /// </summary>
        public string FullName => $"{FirstName} {LastName}";

        public string Password { get; set; }

        public EntityId TeamId { get; }

        public UserRole Role { get; set; }

        public bool IsAdmin { get; set; }

        /// <summary>
        /// Being a set, duplicate scopes collapse; the set itself cannot be replaced, but its
        /// contents can change.
        /// </summary>
        public HashSet<string> Scopes { get; } = new HashSet<string>();

        public override string ToString()
        {
            return FullName;
        }
    }
}
