namespace Modules.RemoteVideoSystem
{
    /// <summary>
    /// All possible response which could be received from a remote user during his request to this user.
    /// </summary>
    public enum RemoteVideoResponse
    {
        /// <summary>
        /// Sent back in reply to a request.
        /// </summary>
        Accept,
        Decline
    }
}
