/*
 * Adds no members; closeout expressions live in the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class CloseoutEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
