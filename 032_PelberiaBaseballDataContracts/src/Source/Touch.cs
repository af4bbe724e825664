using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using System.Collections.Generic;

namespace Pelberia.Baseball.DataContracts.Source
{
    //We only generate this tag for batted balls, as thrown balls, pitches or received throws are not really the kind of events
    //that can complete at-bats on their own by virtue of just being "thrown", or even "put-outs" for batters (obviously)
    public class Touch
    {
        /// <summary>
        /// The position of this touch in the play's sequence of fielder touches.
        /// </summary>
        public int TouchOrder {
            get;
            set;
        }

        public LineupEntry Fielder {
            get;
            set;
        }

        public Position NearPosition {
            get;
            set;
        }

        public Fielded Fielded {
            get;
            set;
        }

        public Thrown Thrown {
            get;
            set;
        }

        public Received Received {
            get;
            set;
        }

        public Tagged Tagged {
            get;
            set;
        }

        /// <summary>
        /// Fully qualified to tell it apart from the legacy TouchAttribute in
        /// LanvaLix.Baseball.
        /// </summary>
        public LanvaLix.Baseball.Consolidated.Source.TouchAttribute TouchAttribute {
            get;
            set;
        }

        public FieldingError Error {
            get;
            set;
        }

        public List<LanvaLix.Baseball.TouchAttribute> LegacyTouchAttributes {
            get;
            set;
        }

        /// <summary>
        /// Previous and Next link neighbouring touches by fielder position only, not by object,
        /// which avoids a reference cycle when the touches are serialized.
        /// </summary>
        public TouchRef Previous {
            get;
            set;
        }

        public TouchRef Next {
            get;
            set;
        }
    }

    /// <summary>
    /// A light link to a touch by its fielder's position.
    /// </summary>
    public class TouchRef
    {
        public LineupEntryRef Fielder {
            get;
            set;
        }
    }

    /// <summary>
    /// Only the position is carried, which is enough to match a LineupEntry in DefensiveLineup.
    /// </summary>
    public class LineupEntryRef
    {
        public Position Position {
            get;
            set;
        }
    }
}
