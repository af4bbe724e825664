/*
 * Adds nothing to its base, so drive expressions go in the inherited Expressions list.
 */
namespace LanvaLix.Basketball
{
    public class DriveEventReportExpressionsDescriptor : FeedEventReportExpressionsDescriptor
    {

    }
}
