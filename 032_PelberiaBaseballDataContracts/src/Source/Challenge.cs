/*
 * A challenge record holding only the challenged call's CallType.
 */
using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class Challenge
    {
        public CallType CallType {
            get;
            set;
        }
    }
}
