/*
 * Pairs a situation key with an expression string and a set of league ids.
 */
namespace LanvaLix.Basketball
{
    public class FeedSituationExpression
    {
        public string SituationKey { get; set; }
        
        public string[] LeagueIds { get; set; }
        
        public string Expression { get; set; }
    }
}
