using System.Collections.Generic;
using BelvoTo.ContentSystem;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// One end of a measurement as its space keeps it: the ends it measures to, the axis it keeps
    /// to, and whether it shows how to use it.
    /// </summary>
    public class MeasurementViewerSetup : ContentViewerSetup
    {
        public List<string> LinkedViewerIds = new List<string>();
        public string AxisLock;
        public bool DisplayInstructions;
    }
}
