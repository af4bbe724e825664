
namespace LanvaLix.Operations.LoggerTraining
{
    /// <summary>
    /// A dummy event for logger training
    /// </summary>
    public class DummyEvent : ApiEntity
    {
        /// <summary>
        /// A reference to an external system object
        /// </summary>
        public string ReferenceId { get; set; }
        
        /// <summary>
        /// The Sport ID that the dummy event is associated with.
        /// </summary>
        public string SportId { get; set; }
        
        /// <summary>
        /// Bool to indicate if this event is a source
        /// </summary>
        public bool IsSourceEvent { get; set; }
        
        /// <summary>
        /// The source
        /// </summary>
        public string SourceGameId { get; set; }

        /// <summary>
        /// The game ID of the training task
        /// </summary>
        public string TrainingGameId { get; set; }

        /// <summary>
        /// Event title that shows on the UI
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Event grading phase
        /// </summary>
        public int Phase { get; set; }

        /// <summary>
        /// Trainer user information
        /// </summary>
        public Security.UserRef Trainer { get; set; }
    }
}
