/*
 * Names slide kinds such as SlideBack and Freeze; None is 0.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum Slide
    {
        None,
        SlideBack,
        StandingBack,
        Freeze
    }
}
