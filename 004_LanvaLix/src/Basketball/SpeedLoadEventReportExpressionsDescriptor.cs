/*
 * Adds no members; speed load expressions go in the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class SpeedLoadEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
