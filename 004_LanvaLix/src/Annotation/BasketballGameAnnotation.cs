namespace LanvaLix.Annotation
{
    /// <summary>
    /// Annotation for customer specific data
    /// </summary>
    public class BasketballGameAnnotation: BasketballAnnotation
    {
        /// <summary>
        /// Count of overtime periods (default is 0)
        /// </summary>
        public int OvertimeCount { get; set; }
        /// <summary>
        /// Reference to the court used in this game (can be null)
        /// </summary>
        public DocumentRef Court { get; set; }
    }
}
