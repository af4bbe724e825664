/*
 * Structured throw accuracy: an on-target flag plus left-right and high-low directions. Thrown
 * keeps a separate legacy list of LanvaLix.Baseball.ThrowAccuracy.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class ThrowAccuracy
    {
        public bool OnTarget {
            get;
            set;
        }

        public LeftRight LeftRight
        {
            get;
            set;
        }

        public HighLow HighLow
        {
            get;
            set;
        }
    }
}
