/*
 * Pairs a search type with the result limit for that source.
 */
namespace LanvaLix.Basketball {

    public class BasketballSearchSource {
        public SearchType Source { get; set; }
        public int Limit { get; set; }
    }
}
