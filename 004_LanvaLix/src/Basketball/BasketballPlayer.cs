/*
 * Shared player extended with a team reference and arrays of season roles, college transfers and
 * measurables, plus a nullable HasJucoExperience flag where null means not set.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball {
    public class BasketballPlayer : Player {
        public MonikerRef Team { get; set; }

        public BasketballPlayerSeasonRole[] Roles { get; set; }

        public BasketballCollegePlayerTransfer[] Transfers { get; set; }

        public PlayerMeasurables[] Measurables { get; set; }

        public bool? HasJucoExperience { get; set; }
    }



}
