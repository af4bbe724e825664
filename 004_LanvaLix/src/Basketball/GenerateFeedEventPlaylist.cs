/*
 * Carries the same fields as FeedEventPlaylistQueryDescriptor: enum-typed statistics, an
 * expression, sort keys and nullable skip and take.
 */
using System;

namespace LanvaLix.Basketball
{
    public class GenerateFeedEventPlaylist<TStatistic> where TStatistic: Enum
    {
        public TStatistic[] Statistics { get; set; }
        public string Expression { get; set; }
        public string[] Sort { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }

}
