namespace LanvaLix.Baseball
{
    /// <summary>
    /// A stored translation.
    /// </summary>
    public class Translation : ApiEntity
    {
    }
}
