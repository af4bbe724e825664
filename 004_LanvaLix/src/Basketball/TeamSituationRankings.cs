/*
 * Pairs a situation label with rankings of any type, without a player reference.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public class TeamSituationRankings<T>
    {
        public string Situation { get; set; }

        public T Rankings { get; set; }
    }
}
