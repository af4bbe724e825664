using System.Collections.Generic;

namespace LanvaLix.Operations
{
    /// <summary>
    /// Each count holds the games of this container in one processing stage. Counts are plain
    /// integers and nothing here checks them, so a value of zero or less is stored as given.
    /// </summary>
    public class DashboardContainer : ApiEntity
    {
        /// <summary>
        /// Gets or sets the name of the container.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the number of games waiting for dvd/tv encoding.
        /// </summary>
        public int TvEncoding { get; set; }

        /// <summary>
        /// Gets or sets the number of games currently getting uploaded.
        /// </summary>
        public int GameUploading { get; set; }

        /// <summary>
        /// Gets or sets the number of games uploaded, wanting to next step.
        /// </summary>
        public int UploadComplete { get; set; }

        /// <summary>
        /// Gets or sets the number of games ready to encode.
        /// </summary>
        public int ReadyToEncode { get; set; }

        /// <summary>
        /// Gets or sets the number of games in the dvd encoding queue.
        /// </summary>
        public int DvdEncoding { get; set; }

        /// <summary>
        /// Gets or sets the number of games in the Ready to P0 state.
        /// </summary>
        public int ReadyToP0Qa { get; set; }

        /// <summary>
        /// Gets or sets the number of games in the Ready to P1 state.
        /// </summary>
        public int ReadyToP1 { get; set; }

        /// <summary>
        /// Gets or sets the number of games in the P1_IN_PROGRESS state.
        /// </summary>
        public int P1InProgress { get; set; }

        /// <summary>
        /// Gets or sets the number of games in the Needs PBP state.
        /// </summary>
        public int NeedsPbp { get; set; }

        /// <summary>
        /// Gets or sets the number of games in the READY_TO_P2 state.
        /// </summary>
        public int ReadyToP2 { get; set; }

        /// <summary>
        /// Gets or sets the number of games in the P2_IN_PROGRESS state.
        /// </summary>
        public int P2InProgress { get; set; }

        /// <summary>
        /// Gets or sets the triggers running on the container.
        /// </summary>
        public int Triggers { get; set; }

        /// <summary>
        /// These are references to the games of this container, not full game objects, and the list
        /// may be null when it is not set.
        /// </summary>
        public List<BasicMonikerRef> Games { get; set; }
    }
}
