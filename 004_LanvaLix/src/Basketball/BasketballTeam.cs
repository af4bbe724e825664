/*
 * Shared team extended with integer IDSTeam and home location values, two customer flags for
 * player minutes and player tracking, a BralavanPreference, and mascot, state and city text. The
 * attribute on IDSTeam only silences a naming warning.
 */
using LanvaLix.Sport;
using System.Diagnostics.CodeAnalysis;

namespace LanvaLix.Basketball {

    public class BasketballTeam : Team {

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public int IDSTeam { get; set; }

        public int HomeLocation { get; set; }

        public bool PlayerMinutesCustomer { get; set; }

        public bool PlayerTrackingCustomer { get; set; }

        public BralavanPreference BralavanPreference { get; set; }

        public string Mascot { get; set; }

        public string State { get; set; }

        public string City { get; set; }
    }

}
