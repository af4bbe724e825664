/*
 * Declares an empty subclass carrying only the inherited Expressions list for post events.
 */
namespace LanvaLix.Basketball
{
    public class PostEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
