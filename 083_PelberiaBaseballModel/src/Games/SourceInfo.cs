namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// The team and the outside record that an entity was taken from.
    /// </summary>
    public sealed class SourceInfo
    {
        public SourceInfo(string sourceTeamId, string sourceTeamName, string sourceId)
        {
            SourceTeamId = sourceTeamId;
            SourceTeamName = sourceTeamName;
            SourceId = sourceId;
        }

        public string SourceTeamId { get; }

        public string SourceTeamName { get; }

        public string SourceId { get; }
    }
}
