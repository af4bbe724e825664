/*
 * Declares an empty subclass that only inherits the shared Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class ChanceEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
