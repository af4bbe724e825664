/*
 * Groups video tracks under one owner and data source, with a camera-angle modifier of the same
 * type that each track uses for its own angle.
 */
using System.Collections.Generic;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class VideoGroup
    {
        public OwnerRef Owner {
            get;
            set;
        }

        public Datasource Datasource {
            get;
            set;
        }

        public List<VideoTrack> VideoTracks {
            get;
            set;
        }

        public VideoCameraAngle VideoCameraAngleModifier {
            get;
            set;
        }
    }
}
