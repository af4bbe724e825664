/*
 * Pairs a situation label and a player reference with a rankings object of any unconstrained type.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public class PlayerSituationRankings<T>
    {
        public string Situation { get; set; }

        public BasicMonikerRef Player { get; set; }

        public T Rankings { get; set; }
    }
}
