/*
 * Shape contract with an activation flag, set through SetIsActivated, and getters for its
 * storyboard and for the storyboard now running.
 */
using Pelberia.Client.Skia.Animations;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IAnimatableShape : IShape
{
    bool IsActivated { get; }

    void SetIsActivated(bool isPlaying);

    StoryboardEvent GetStoryboard();
    StoryboardEvent GetCurrentlyRunningStoryboard();
}
