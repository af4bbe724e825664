namespace LanvaLix.Assets
{
    /// <summary>
    /// A stored group of the videos of an event.
    /// </summary>
    public class EventVideoGroup : ApiEntity
    {
    }
}
