/*
 * Contract for an animatable, typed shape that executes commands. It can test whether a hit point
 * may trigger its action, and it has hooks for when a preview starts and completes.
 */
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.ViewModels;
using SkiaSharp;
using System;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IActionableShape : IAnimatableShape, ITypedShape
{
    DateTime? LastExecuteTime { get; }
    Abstraction.Thickness Padding { get; }

    void PreviewAction();

    void PreviewCompleted();

    void ExecuteCommand(ExecuteShapeCommandArgs executionArgs);
    bool CanExecuteAction(SKPoint hitLocation);
}
