using System.Collections.Generic;
using BelvoTo.InternalBackend;
using Newtonsoft.Json;

namespace Pelberia.Common.ContentSystem
{
    /// <summary>
    /// An IoT dashboard file's payload: its devices with their data points, and the data points the
    /// placed dashboard shows. (Beside its user: BelvoTo.InternalBackend.IotDashboard is the
    /// viewer's namespace, so no type there may take that name.)
    /// </summary>
    public class IotDashboard
    {
        public List<IotDevice> Devices = new List<IotDevice>();
        public List<IotDataPoint> EnabledDataPoints = new List<IotDataPoint>();

        public static IotDashboard FromJson(string json)
        {
            return string.IsNullOrEmpty(json) ? new IotDashboard() : JsonConvert.DeserializeObject<IotDashboard>(json);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
