namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// The user's avatar (its parts and colours) as the backend user settings keep it.
    /// </summary>
    public class AvatarSettings
    {
    }
}
