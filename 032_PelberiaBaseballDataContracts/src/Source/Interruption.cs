/*
 * Play interruptions as two arrays, timeouts and mound visits; either may be null as well as
 * empty.
 */
using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class Interruption
    {
        public InterruptionOfPlayTimeout[] Timeouts
        {
            get;
            set;
        }

        public InterruptionOfPlayMoundVisit[] MoundVisits
        {
            get;
            set;
        }
    }
}
