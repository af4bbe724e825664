namespace LanvaLix.Assets
{
    public class DownloadableVideoRequest
    {
        /// <summary>
        /// Resolution must map to one of these values
        ///custom,2160P,1080P,720P
        ///-upload,custom,2160P,1080P,720P
        ///-photo,custom,2160P,1080P,720P
        ///-cast,custom,2160P,1080P,720P
        ///-iot,custom,2160P,1080P,720P
        ///-trim,crop,export,scanev,package:mp4,package:gallery:SomeName,profile:CDN:Open,frameExtractor,bulkFrameExtractor,reportGeneration//2160P,1080P,720P,360P,custom
        /// </summary>
        public string[] Assets { get; set; }
        
        /// <summary>
        /// If empty it means is "Best Resolution Possible"
        ///
        /// Note: IotAssetProcessingService already defines 720p as the value you need to use for the best
        /// resolution possible when calling the registered ITranscoder service
        /// </summary>
        public string Resolution { get; set; }
        
        /// <summary>
        /// Used for CDN Integration.
        /// Tells for how long will be the provided URL valid for (TTL).
        /// </summary>
        public int LinkExpirationHours { get; set; }
    }

    /// <summary>
    /// One download URL for each requested asset id.
    /// </summary>
    public class DownloadableVideoResponse
    {
        public string AssetId { get; set; }
        public string Url { get; set; }
    }
}
