/*
 * Canvas visual control that accepts storyboard events, each pairing a storyboard with an event
 * kind.
 */
using Pelberia.Client.Skia.Animations;


namespace Pelberia.Client.Skia.Interfaces
{
    public interface ICanvasAnimatedControl : ICanvasVisualControl
    {
        void RegisterStoryboardEvent(StoryboardEvent stbEvent);
    }

}
