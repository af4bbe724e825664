namespace Synergy.SynergyAppState.Avatars
{
    /// <summary>The parts and colours of an avatar a configurator entry sets.</summary>
    public enum AvatarSetting
    {
        None,
        Face,
        Hair,
        Beard,
        Top,
        Bottom,
        Shoes,
        Glasses,
        Headwear,
        SkinColor,
        HairColor,
        TopColor,
        BottomColor,
        ShoesColor,
    }
}
