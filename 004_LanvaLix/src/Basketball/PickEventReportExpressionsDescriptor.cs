/*
 * Adds no members, so pick expressions go in the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class PickEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
