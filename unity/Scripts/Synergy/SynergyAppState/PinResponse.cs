namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The backend's answer to a PIN: the space it opens and, for a multi-user training, the
    /// session to join.
    /// </summary>
    public class PinResponse
    {
        public string SpaceId;
        public string MultiuserTrainingId;
    }
}
