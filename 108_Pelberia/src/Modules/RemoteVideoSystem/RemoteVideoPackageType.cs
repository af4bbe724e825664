namespace Modules.RemoteVideoSystem
{
    /// <summary>
    /// Package types of the RemoteVideoSolution.
    /// </summary>
    public enum RemoteVideoPackageType
    {
        /// <summary>
        /// Request from a remote user.
        /// </summary>
        Request,

        /// <summary>
        /// Response to a request.
        /// </summary>
        Response,

        /// <summary>
        /// Users information package. Contains nickname and additional information.
        /// </summary>
        Information
    }
}
