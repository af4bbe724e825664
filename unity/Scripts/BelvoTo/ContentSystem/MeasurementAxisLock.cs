namespace BelvoTo.ContentSystem
{
    /// <summary>How a new measurement's ends may move: freely, only level with the floor, or only up and down.</summary>
    public enum MeasurementAxisLock
    {
        NONE,
        HORIZONTAL_IN_WORLD,
        VERTICAL_IN_WORLD,
    }
}
