using LanvaLix.Editor;
using LanvaLix.Sport;

namespace LanvaLix.Assets
{
    /// <summary>
    /// Media file served remotely and treated as a single duration event.
    /// </summary>
    public class MediaFile : VideoSource
    {     
        public MediaSourceType MediaSourceType { get; set; }
        public string RemoteServer { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Format string for the game id and file name path.
        /// </summary>
        private const string Value = "{0}/{1}";
        public uint Game { get; set; }//of an external system

        public string RemoteUrl 
        {
            get 
            { 
                //depending if a game is set then we build the url
                return new System.Uri
                         (new System.Uri(RemoteServer ?? "http://localhost"),
                            (Game > 0) ? string.Format(Value, Game, FileName) : FileName).ToString();
            }
        }
        //used to distinguish the resolution of the media file because
        //the URL could be the subject of transcoding
        public VideoQuality Quality { get; set; }

        /// <summary>
        /// The timing of the video relative to the game. The MediaFile is treated as a single
        /// duration event
        /// </summary>
        public EventTiming EventTiming { get; set; }       
    }
}
