namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// Why a backend request failed; the HTTP statuses keep their codes.
    /// </summary>
    public enum SynergyErrorStatus
    {
        Error = 0,
        ExceptionInCallBack = 1,
        Error_400 = 400,
        UpgradeRequired = 426,
    }
}
