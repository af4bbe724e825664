/*
 * Gives a timeline row a settable reference to its parent RowViewModel.
 */
namespace Pelberia.Client.Controls.Timeline
{
    public interface ITimelineRowWithParent
    {
        RowViewModel Parent { get; set; }
    }
}
