/*
 * Value-type rank holders: one holds a rank and a percentile, and the generic one also holds the
 * ranked value.
 */
namespace LanvaLix.Basketball
{
    public struct RankingValues
    {
        public int Rank { get; set; }

        public double? Percentile { get; set; }
    }

    public struct RankingValues<T> 
    {
        public int Rank { get; set; }

        public double? Percentile { get; set; }

        public T Value { get; set; }
    }
}
