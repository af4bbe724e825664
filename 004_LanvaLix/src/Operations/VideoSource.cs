namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining video sources
    /// </summary>
    public enum VideoSource
    {
        /// <summary>
        /// No Video available
        /// </summary>
        None = 0,

        /// <summary>
        /// Uploaded CHQA Video
        /// </summary>
        Upload = 1,
        
        /// <summary>
        /// TV
        /// </summary>
        TV = 2,

        /// <summary>
        /// Stream Pelberia Capture Video
        /// if the temporary video is used and is used in multi-part mode, there will be multiple assets
        /// </summary>
        StreamPelberiaCapture = 3,

        /// <summary>
        /// Stream Upload Pelberia Capture Video
        /// </summary>
        StreamUploadRequired = 4
    }
}
