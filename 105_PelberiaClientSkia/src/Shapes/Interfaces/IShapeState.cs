/*
 * Shape state contract that exposes border rounding, padding, an enabled flag, a requestor id and
 * the last execute time. Its methods draw content, execute commands and handle the background
 * path.
 */
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Client.Skia.Views;
using SkiaSharp;
using System;
using System.Collections.Concurrent;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeState
{
    float BorderRounding { get; }
    Shapes.Abstraction.Thickness Padding { get; }
    bool IsEnabled { get; }
    string CurrentRequestorId { get; }
    DateTime? LastExecuteTime { get; }
    void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing);
    void ExecuteCommand(ExecuteShapeCommandArgs executionArgs);

    void OnDrawingBackground(SKPath backgroundPath);
}
