/*
 * Declares an empty subclass that carries only the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class DefensiveCountEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
