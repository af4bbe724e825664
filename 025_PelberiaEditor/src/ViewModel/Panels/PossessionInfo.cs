/*
 * Holds one per-player result from the possession parser: a player name, a team name, and a typed
 * value such as an event type or a play type.
 */
using Pelberia.Editor.Data.Basketball;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class PossessionInfo<T>
    {
        public PossessionInfo(string playerName, string teamName, T data)
        {
            PlayerName = playerName;
            TeamName = teamName;
            
            Data = data;
        }

        /// <summary>
        /// PlayerName becomes null when the play-by-play row has no PrimaryPlayer, because of the
        /// null-conditional access.
        /// </summary>
        public PossessionInfo(PlayByPlayDataRef pbp, string teamName, T data)
        {
            this.PlayerName = pbp.PrimaryPlayer?.Name;
            this.TeamName = teamName;
            this.Data = data;
        }

        public string PlayerName { get; }

        public string TeamName { get; }
        
        public T Data { get; }
    }
}
