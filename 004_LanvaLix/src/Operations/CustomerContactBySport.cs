/*
 * A flat record of one team contact that puts the team's id, name, league, conference and division
 * next to the contact's name, email, expiry, active flag, status text and role.
 */
using System;

namespace LanvaLix.Operations
{
    public class CustomerContactBySport
    {
        public string TeamId { get; set; }

        public string TeamName { get; set; }

        public string League { get; set; }

        public string Conference { get; set; }

        public string Division { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Email { get; set; }

        public DateTime Expires { get; set; }

        public bool Active { get; set; }

        public string Status { get; set; }

        public string Role { get; set; }
    }
}
