namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// A logging ticket of a game as the logger sees it: its title, description and the name of
    /// the job type it belongs to.
    /// </summary>
    public sealed class Ticket
    {
        public Ticket(string title, string description, string jobType)
        {
            Title = title;
            Description = description;
            JobType = jobType;
        }

        public string Title { get; }

        public string Description { get; }

        public string JobType { get; }

        public override string ToString() => Title;
    }
}
