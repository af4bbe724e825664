/*
 * Data shapes for customer contacts: ContactInfo holds a person's name, email, expiry time and
 * role, and CustomerContact adds the identifiers and names of the team and league the contact
 * belongs to.
 */
using Newtonsoft.Json;
using System;

namespace LanvaLix.Operations
{
    public class ContactInfo
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Email { get; set; }
        public DateTime Expires { get; set; }
        public string Role { get; set; }
    }

    public class CustomerContact : ContactInfo
    {
        public uint TeamIid { get; set; }

        public string TeamName { get; set; }

        public uint LeagueIid { get; set; }

        public string League { get; set; }

    }
}
