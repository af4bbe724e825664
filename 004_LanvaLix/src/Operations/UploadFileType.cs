using System.Linq;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining different file types that can be uploaded from the Leagues upload website
    /// </summary>
    public enum UploadFileType
    {
        /// <summary>
        /// Used by MLB and Softball to represent Please Select for Video
        /// Also used by Pitch Data upload choices to represent Please Select for the Pitch Data types
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Game Video (Broadcast or Stream Pelberia Video)
        /// </summary>
        Video = 1,

        /// <summary>
        /// Home Pitch Data
        /// </summary>
        PitchChartHome = 2,

        /// <summary>
        /// Away Pitch Data
        /// </summary>
        PitchChartAway = 3,

        /// <summary>
        /// Full/complete Pitch Data (Home and Away)
        /// </summary>
        PitchChartFull = 4,

        /// <summary>
        /// Play-by-play
        /// </summary>
        PlayByPlay = 5,

        /// <summary>
        /// Pitch data is created but has no value (Data is not uploaded)
        /// </summary>
        IncorrectUnusable = 6,

        /// <summary>
        /// Lineups uploaded as a PDF
        /// </summary>
        RosterLineups = 7,

        /// <summary>
        /// Pitch.Com uploaded file
        /// </summary>
        PitchCom = 8
    }
}
