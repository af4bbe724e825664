/*
 * Basketball conference type that adds nothing to the shared Conference base.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball {

    public class BasketballConference : Conference {

    }

}
