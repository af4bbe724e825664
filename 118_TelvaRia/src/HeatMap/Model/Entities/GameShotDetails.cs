namespace HeatMap.Model.Entities
{
    /// <summary>
    /// The shots of one game from the shot details call; the loader sets Game from the games list.
    /// </summary>
    public class GameShotDetails
    {
        public uint iGameId { get; set; }
        public Shot[] Shots { get; set; } = [];
        public Game Game { get; set; }
    }
}
