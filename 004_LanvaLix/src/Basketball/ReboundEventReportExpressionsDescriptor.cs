/*
 * Adds nothing to its base; rebound expressions live in the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class ReboundEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
