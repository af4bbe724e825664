namespace Pelberia.Client.Controls.ShotChart.Telemetry;

/// <summary>
/// Contains keys for telemetry.
/// </summary>
public static class Keys
{
    /// <summary>
    /// Contains keys for telemetry activities.
    /// </summary>
    public static class Activities
    {
        /// <summary>
        /// Contains keys for shot chart module telemetry.
        /// </summary>
        public static class ShotChart
        {
            /// <summary>
            /// For setting the location of a shot point in the shot chart.
            /// </summary>
            public static readonly string SetShotPoint = "shotchart.set_shot_point";
        }
    }
}
