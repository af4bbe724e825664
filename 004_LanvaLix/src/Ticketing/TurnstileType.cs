namespace LanvaLix
{
    /// <summary>
    /// Kind of admission a ticket was bought for.
    /// </summary>
    public enum TurnstileType
    {
        General
    }
}
