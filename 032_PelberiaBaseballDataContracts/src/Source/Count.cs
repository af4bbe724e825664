/*
 * Ball-strike count as two plain ints, 0 when unset.
 */
namespace Pelberia.Baseball.DataContracts.Source
{
    public class Count
    {
        public int Balls {
            get;
            set;
        }

        public int Strikes {
            get;
            set;
        }
    }
}
