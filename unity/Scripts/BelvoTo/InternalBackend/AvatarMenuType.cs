namespace BelvoTo.InternalBackend
{
    /// <summary>The pages of the avatar configurator.</summary>
    public enum AvatarMenuType
    {
        Face,
        Hair,
        Clothes,
        Accessories,
    }
}
