/*
 * Shared division extended with a single integer ClientDivision value.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball {

    public class BasketballDivision : Division {
        public int ClientDivision { get; set; }
    }

}
