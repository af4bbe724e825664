namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// One measured value of an IoT device in an IoT dashboard file (e.g. a pump's outlet
    /// pressure in bar).
    /// </summary>
    public class IotDataPoint
    {
        public string Id;
        public string Name;
        public string Unit;

        /// <summary>
        /// The name with its unit, e.g. "Outlet pressure (bar)"; the id where there is no name.
        /// </summary>
        public string GetDisplayName()
        {
            var name = string.IsNullOrEmpty(Name) ? Id : Name;
            return string.IsNullOrEmpty(Unit) ? name : $"{name} ({Unit})";
        }
    }
}
