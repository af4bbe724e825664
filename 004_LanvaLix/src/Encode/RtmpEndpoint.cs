using System;

namespace LanvaLix.Encode
{
    /// <summary>
    /// Represents a RTMP endpoint used for RTMP media injection.
    /// </summary>
    public class RtmpEndpoint : ApiEntity
    {
        /// <summary>
        /// The date the endpoint was requested and created.
        /// </summary>
        public DateTime Created { get; set; }
        /// <summary>
        /// The kind of user that wa request the endpoint.
        /// </summary>
        public UserKind UserKind { get; set; }
        /// <summary>
        /// The user requesting the endpoint.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// The asset id the RTMP media will be stored to.
        /// </summary>
        public string AssetId { get; set; }
        /// <summary>
        /// The RTMP key used to authenticate the injestion.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// The current state of the endpoint.
        /// </summary>
        public RtmpStage Stage { get; set; }
        /// <summary>
        /// Indicates if an error occurred as part of the endpoint provisioning and usage.
        /// </summary>
        public RtmpError Error { get; set; }
    }
}
