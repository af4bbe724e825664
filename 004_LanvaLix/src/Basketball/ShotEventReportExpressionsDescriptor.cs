/*
 * Declares an empty subclass whose only data is the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class ShotEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
