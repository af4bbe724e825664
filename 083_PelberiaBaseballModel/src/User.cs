/*
 * User entity with a required username, a fixed team, settable name, sport, role and admin flag,
 * and a mutable set of scope strings. The constructor throws ArgumentNullException when the
 * username is null, empty or only whitespace.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common;

namespace Pelberia.Baseball.Model
{
    public sealed class User : Entity
    {
        public HashSet<string> Scopes { get; } = new HashSet<string>();

        public User(EntityId userId, string username, EntityId teamId) : base(userId)
        {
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
        
        public EntityId TeamId { get; }

        public string SportId { get; set; }

        public UserRole Role { get; set; }

        public bool IsAdmin { get; set; }        

        /// <summary>
        /// Gives "First Last (username)" only when both names are non-empty, and otherwise only the
        /// username.
        /// </summary>
        public string FullUserName =>
            string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName)
                ? Username ?? "" : $"{FirstName} {LastName} ({Username})";

        public override string ToString()
        {
            return $"{Username} ({Role})";
        }
    }
}
