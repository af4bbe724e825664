namespace Synergy.SynergyAppState.Avatars
{
    /// <summary>Where the equipment browser picks equipment for: the user's own avatar, or a procedure's required equipment.</summary>
    public enum EquipmentType
    {
        Avatar,
        Procedure,
    }
}
