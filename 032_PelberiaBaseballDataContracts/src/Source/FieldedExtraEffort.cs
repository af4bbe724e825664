/*
 * Extra-effort flags for a fielding play; each is an independent bool, so several, such as Diving
 * and Barehanded, can be true at once.
 */
namespace Pelberia.Baseball.DataContracts.Source
{
    public class FieldedExtraEffort
    {
        public bool Barehanded {
            get;
            set;
        }

        public bool Diving {
            get;
            set;
        }

        public bool Jumping {
            get;
            set;
        }

        public bool Lunging {
            get;
            set;
        }

        public bool Sliding {
            get;
            set;
        }
    }
}
