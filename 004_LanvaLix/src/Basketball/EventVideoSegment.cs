namespace LanvaLix.Basketball
{
    /// <summary>
    /// DO NOT USE. <br />
    /// Not yet implemented.
    /// </summary>
    public class EventVideoSegment : BasketballEventVideoGroup
    {
    }
}
