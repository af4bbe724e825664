using System.Linq;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining the view angle for a video upload
    /// 
    /// General Notes:
    /// The numbering intentionally skips too!
    /// This allows a one of the indices to be removed later and the enum will keep same positions because of this
    /// 
    /// ASC is the hyper default.  These values are filtered by interface so that values like broadcast don't get 
    /// shown in the UI's dropdown list with the exception for MLB that wants to see at Bat/ Camera A
    /// </summary>
    public enum VideoUploadAngle
    {
        /// <summary>
        /// Unkown/Not sure
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Classic Broadcast view
        /// </summary>
        Broadcast = 1,

        /// <summary>
        /// Other
        /// </summary>
        OtherBroadcast = 2,

        /// <summary>
        /// Using Catcher and Up View-Field
        /// </summary>
        CF = 3,

        /// <summary>
        /// Using behind Catcher View-LHP at Bat
        /// </summary>
        LHPOpen = 4,

        /// <summary>
        /// Using behind Catcher View-RHH at Bat
        /// </summary>
        RHHOpen = 5,

        /// <summary>
        /// Using behind Catcher View-RHP at Bat
        /// </summary>
        RHPOpen = 6,

        /// <summary>
        /// Using behind Catcher View-LHH at Bat
        /// </summary>
        LHHOpen = 7,

        /// <summary>
        /// Using a high view from behind the Catcher
        /// </summary>
        HighHome = 8,

        /// <summary>
        /// Using a high view from behind the Catcher-Stood above Home Plate
        /// </summary>
        AboveHomePlate = 9,

        /// <summary>
        /// Using a low view behind the Catcher
        /// </summary>
        LowHome = 10,

        /// <summary>
        /// Baserunners Mode View
        /// </summary>
        Baserunners = 11,

        /// <summary>
        /// Baserunners Mode View
        /// </summary>
        Defense = 12,

        /// <summary>
        /// Using a view from 1B side
        /// </summary>
        Other1BSide = 13,

        /// <summary>
        /// Using a view from the 3B side
        /// </summary>
        Other3BSide = 14,

        /// <summary>
        /// Generic offensive camera1
        /// </summary>
        Other1 = 15,

        /// <summary>
        /// Generic offensive camera2
        /// </summary>
        Other2 = 16,

        /// <summary>
        /// Generic offensive camera3
        /// </summary>
        Other3 = 17,

        /// <summary>
        /// Used for all Home teams shown on Broadcast
        /// </summary>
        HomeBroadcast = 18,

        /// <summary>
        /// The HomeFeed values 19 to 24 follow HomeBroadcast (18).
        /// </summary>
        HomeFeed1 = 19,

        HomeFeed2 = 20,

        HomeFeed3 = 21,

        HomeFeed4 = 22,

        HomeFeed5 = 23,

        HomeFeed6 = 24,

        /// <summary>
        /// Used for all Away teams shown on Broadcast
        /// </summary>
        AwayBroadcast = 25,

        /// <summary>
        /// The AwayFeed values 26 to 31 follow AwayBroadcast (25), mirroring the home block shifted
        /// by 7.
        /// </summary>
        AwayFeed1 = 26,

        AwayFeed2 = 27,

        AwayFeed3 = 28,

        AwayFeed4 = 29,

        AwayFeed5 = 30,

        AwayFeed6 = 31,

        /// <summary>
        /// Generic MLB mobile camera
        /// Used to be called MLBUserCamera1
        /// </summary>
        MLBHighHome = 32,

        /// <summary>
        /// AsLogged is 33, and the next free value is 34.
        /// </summary>
        AsLogged = 33
    }
}
