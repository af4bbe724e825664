/*
 * Holds playlist query settings typed by any enum of statistics, plus a filter expression, sort
 * keys and nullable skip and take.
 */
using System;

namespace LanvaLix.Basketball
{
    public class FeedEventPlaylistQueryDescriptor<TStat> where TStat: Enum
    {
        public TStat[] Statistics { get; set; }
        public string Expression { get; set; }
        public string[] Sort { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }
}
