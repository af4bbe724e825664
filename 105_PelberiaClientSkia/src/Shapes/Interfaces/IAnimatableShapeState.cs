/*
 * Internal state contract for animation: a playing flag and storyboards, optionally built from
 * given bounds. ShouldDrawAnimation takes the editing flag, and DrawAnimation draws into bounds on
 * a canvas.
 */
using Pelberia.Client.Skia.Animations;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

internal interface IAnimatableShapeState: IShapeState
{
    bool IsPlaying { get; }

    void SetIsPlaying(bool state);

    StoryboardEvent GetStoryboard();
    StoryboardEvent GetStoryboard(SKRect bounds);

    StoryboardEvent GetCurrentlyRunningStoryboard();

    bool ShouldDrawAnimation(bool isEditing);
    void DrawAnimation(SKCanvas canvas, SKRect bounds);
}
