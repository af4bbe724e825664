/*
 * Declares an empty subclass; isolation expressions use the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class IsolationEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
