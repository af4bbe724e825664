/*
 * Settable holder of a sport's full-game download and multi-angle flags.
 */
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Model
{
    public class SportConfig : ISportConfig
    {
        public Sport Sport { get; set; }

        public bool FullGameDownloads { get; set; }

        public bool MultiAngle { get; set; }
    }
}
