/*
 * A rectangle stored as four public double fields; the units are not fixed here.
 */
namespace Pelberia.VideoPlayer.Core
{
    public class ViewLayout
    {
        public double left, top, width, height;
    }
}
