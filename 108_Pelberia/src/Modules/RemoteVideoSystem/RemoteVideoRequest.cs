namespace Modules.RemoteVideoSystem
{
    /// <summary>
    /// All possible requests a remote user can send.
    /// </summary>
    public enum RemoteVideoRequest
    {
        /// <summary>
        /// The response to Connect is carried in a Response package.
        /// </summary>
        Connect,
        Disconnect
    }
}
