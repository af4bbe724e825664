using System.Collections.Generic;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// A device of an IoT dashboard file and the data points it reports.
    /// </summary>
    public class IotDevice
    {
        public string Id;
        public string Name;
        public List<IotDataPoint> DataPoints = new List<IotDataPoint>();
    }
}
