namespace LanvaLix.Annotation
{
    /// <summary>
    /// Links a team to one venue by document reference.
    /// </summary>
    public class TeamPrimaryVenueAnnotation : OperationsAnnotation
    {
        /// <summary>
        /// Gets or sets the identifier of the venue associated to this team.
        /// </summary>
        public DocumentRef Venue { get; set; }
    }
}
